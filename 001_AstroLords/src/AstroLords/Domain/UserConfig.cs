/*
 * Per-player starting limits before buffs: lord slots and card storage.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class UserConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// The constructor sets it, so it refers to the most recently built config; it is null
        /// until one is built.
        /// </summary>
        public static UserConfig Instance { get; private set; }

        /// <summary>
        /// Both limits are read with GetInt from data keys that have the same names as the fields.
        /// </summary>
        public readonly int InitialGeneralsCapacity;
        public readonly int IdentifiablesCapacity;

        public UserConfig(CommandData data) : base(data)
        {
            Instance = this;
            InitialGeneralsCapacity = data.GetInt("InitialGeneralsCapacity");
            IdentifiablesCapacity = data.GetInt("IdentifiablesCapacity");
        }
    }
}
