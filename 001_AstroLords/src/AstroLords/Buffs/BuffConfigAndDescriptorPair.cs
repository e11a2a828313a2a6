/*
 * A buff config together with the source that grants it (null when unknown).
 */
namespace AstroLords.Buffs
{
    public class BuffConfigAndDescriptorPair
    {
        public readonly BuffConfig Config;
        public readonly BuffableDescriptor Desc;

        public BuffConfigAndDescriptorPair(BuffConfig config, BuffableDescriptor desc)
        {
            Config = config;
            Desc = desc;
        }
    }
}
