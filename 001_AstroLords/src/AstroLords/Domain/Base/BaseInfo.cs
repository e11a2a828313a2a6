/*
 * What is known of a base (asteroid), own or another player's, as server messages name it:
 * {"id" (or "baseId"), "index", "name", "type" (BaseType number), "location": {"lng", "lat"},
 *  "movementStorage": {"location", "movement"}}. commandData gives the data back in that form.
 */
using Assets.Scripts.Clean.Configuration;
using AstroLords.Base;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Player;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Base
{
    /// <summary>
    /// Holds a base's id, index, name, type and location, filled from a base model or from server
    /// data. Later ApplyCommandData calls overwrite only the keys present in the new data.
    /// </summary>
    public class BaseInfo
    {
        public long id;
        public int index;
        public string name;
        /// <summary>
        /// Keeps the last applied server message so that commandData can hand it back unchanged.
        /// </summary>
        private CommandData _data;
        private BaseLocationInfo _location;

        public BaseInfo()
        {
            // Every other constructor reaches these defaults through the this() chain: an empty
            // name and type NONE.
            name = string.Empty;
            Type = BasesConfig.BaseType.NONE;
        }

        public BaseInfo(long id)
            : this()
        {
            this.id = id;
        }

        public BaseInfo(string name, long id)
            : this(id)
        {
            this.name = name;
        }

        public BaseInfo(long id, int index, string name, BasesConfig.BaseType type, BaseLocationInfo location)
            : this(name, id)
        {
            this.index = index;
            Type = type;
            _location = location;
        }

        public BaseInfo(IReadonlyBaseModel baseModel)
            : this(baseModel.Id, baseModel.Index, baseModel.Name, baseModel.Type,
                baseModel.Location == null ? null : baseModel.Location.ToBaseLocation())
        {
            // Movement is also taken from the model. When the model has no movement, its type ends
            // up NONE.
            movementStorage = new MovementStorageInfo(baseModel.Movement, baseModel.Location);
        }

        public BaseInfo(CommandData data)
            : this()
        {
            ApplyCommandData(data);
        }

        public virtual void ApplyCommandData(CommandData data)
        {
            _data = data;
            // "id" takes precedence over "baseId". When neither key is present, the current id
            // stays.
            id = data.ContainsKey("id") ? data.GetLong("id") : data.GetLong("baseId", id);
            index = data.GetInt("index", index);
            name = data.GetString("name", name);
            if (data.ContainsKey("type"))
            {
                // The type is read only when present, so an earlier type is not reset.
                Type = (BasesConfig.BaseType)data.GetInt("type");
            }
            CommandData movement = data.GetCommandDataOrNull("movementStorage");
            if (movement != null)
            {
                movementStorage = new MovementStorageInfo(movement);
                // A location inside movementStorage is set first. A top-level "location", read
                // afterwards, overrides it when both are sent.
                if (movementStorage.location != null)
                {
                    _location = movementStorage.location;
                }
            }
            CommandData location = data.GetCommandDataOrNull("location");
            if (location != null)
            {
                _location = new BaseLocationInfo(location);
            }
        }

        public BasesConfig.BaseType Type { get; set; }

        public virtual string BaseName
        {
            get { return name; }
        }

        public StarBaseInfo starBase { get; set; }

        public MovementStorageInfo movementStorage { get; set; }

        public BaseLocationInfo Location
        {
            get { return _location; }
        }

        public void SetLocation(BaseLocationInfo location)
        {
            _location = location;
        }

        public void SetLocation(IReadonlyOortLocationModel location)
        {
            _location = location.ToBaseLocation();
        }

        /// <summary>
        /// Whether the base is one of the current player's.
        /// </summary>
        public bool IsOwn
        {
            get { return PlayerModel.CurrPlayer != null && PlayerModel.CurrPlayer.ContainsBaseModel(id); }
        }

        /// <summary>
        /// Where the base is now: an own base's current place, another's last known place.
        /// </summary>
        public BaseLocationInfo ShownLocationInfo
        {
            get
            {
                if (IsOwn)
                {
                    IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(id);
                    // For an own base, the model's location wins unless it is missing or (0, 0).
                    // Otherwise the stored place is used, and with no place known the result is
                    // (0, 0).
                    if (baseModel.Location != null && !baseModel.Location.IsEmpty)
                    {
                        return baseModel.Location.ToBaseLocation();
                    }
                }
                return _location ?? new BaseLocationInfo(0f, 0f);
            }
        }

        /// <summary>
        /// The server data of the base, or data made of what is known of it.
        /// </summary>
        public CommandData commandData
        {
            get
            {
                // Once server data has been applied, it is returned as it came. Later changes made
                // through the Type setter or SetLocation are not reflected in it.
                if (_data != null)
                {
                    return _data;
                }
                // The built data carries only id, index, name, type and, when a place is known,
                // lng and lat. It has no movementStorage or starbase.
                var data = new CommandData();
                data.SetLong("id", id);
                data.SetInt("index", index);
                data.SetString("name", name);
                data.SetInt("type", (int)Type);
                if (_location != null)
                {
                    var location = new CommandData();
                    location.SetFloat("lng", _location.longitude);
                    location.SetFloat("lat", _location.latitude);
                    data.SetCommandData("location", location);
                }
                return data;
            }
        }

        public override string ToString()
        {
            return string.Format("[BaseInfo: id={0}, index={1}, name={2}, Type={3}, location={4}]", id, index, name, Type, _location);
        }
    }
}
