/*
 * Base types for config entries, each of which exposes a key. The data-based and JSON-based
 * variants default the key to the runtime class name, giving one key per subclass unless a
 * subclass overrides it. Their constructors ignore their arguments and leave all parsing to
 * subclasses.
 */
using Astrolords.Datatypes;
using AstroLords.Configs;

namespace AstroLords.Domain
{
    public abstract class BaseConfigInfo
    {
        public abstract object key { get; }

        public BaseConfigInfo() { }

        public BaseConfigInfo(CommandData data)
            : this()
        { }
    }

    public class BaseDataConfigInfo : BaseConfigInfo
    {
        protected BaseDataConfigInfo() { }

        public BaseDataConfigInfo(CommandData data)
            : this()
        { }

        public override object key
        {
            get { return this.GetType().Name; }
        }
    }


    public class BaseJsonConfigInfo : BaseConfigInfo
    {
        protected BaseJsonConfigInfo() { }

        public BaseJsonConfigInfo(ConfigAssetStruct assetStruct, string jsonData)
            : this()
        { }

        public override object key
        {
            get { return this.GetType().Name; }
        }
    }
}
