/*
 * Reads the internal mail limits from a server CommandData tree and keeps one
 * MailRestrictionsConfigData for each client role. The CommandData constructor walks the
 * "destinationTypeToRestrictions" section. It turns each key into a ClientRoleType and each value
 * into nested box-size and contact-list limits plus per-message limits, then reads the page size.
 * The most recently constructed instance is published through the static Instance. CurrRoleConfig
 * picks the entry for AppGlobalVariables.ClientRole as it is at the moment of reading.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.InternalMail
{
    public class InternalMailConfig : BaseDataConfigInfo
    {
        public class MailRestrictionsConfigData
        {
            public class BoxSizeConfig
            {
                public readonly int inboxSize;
                public readonly int outboxSize;
                public readonly int archiveSize;
                public readonly int deletedSize;
                /// <summary>
                /// With null data every box size stays 0; the "TRASH" key fills deletedSize.
                /// </summary>
                public BoxSizeConfig(CommandData data)
                {
                    if (data == null)
                    {
                        return;
                    }
                    inboxSize = data.GetInt("INBOX");
                    outboxSize = data.GetInt("OUTBOX");
                    archiveSize = data.GetInt("ARCHIVE");
                    deletedSize = data.GetInt("TRASH");
                }
            }

            public class ContactListSizeConfig
            {
                public readonly int commonSize;
                public readonly int ignoreSize;
                /// <summary>
                /// Null data leaves both list sizes at 0.
                /// </summary>
                public ContactListSizeConfig(CommandData data)
                {
                    if (data == null)
                    {
                        return;
                    }
                    commonSize = data.GetInt("COMMON");
                    ignoreSize = data.GetInt("IGNORE");
                }
            }
            

            public BoxSizeConfig boxConfig;
            public ContactListSizeConfig contactsConfig;
            
            public readonly int lettersMaxNumPerHour;
            public readonly int sendingDelayTimeIntervalInSeconds;
            public readonly int themeSizeLimit;
            public readonly int textSizeLimit;

            /// <summary>
            /// Null data leaves both nested configs null and all limits 0. Otherwise each nested
            /// config gets its own sub-section, and a null sub-section gives zero sizes.
            /// </summary>
            public MailRestrictionsConfigData(CommandData data)
            {
                if (data == null)
                {
                    return;
                }
                boxConfig = new BoxSizeConfig(data.GetCommandDataOrNull("boxSizes"));
                contactsConfig = new ContactListSizeConfig(data.GetCommandDataOrNull("contactListSizes"));
                lettersMaxNumPerHour = data.GetInt("lettersMaxNumPerHour");
                sendingDelayTimeIntervalInSeconds = data.GetInt("sendingDelayTimeInterval");
                themeSizeLimit = data.GetInt("themeSizeLimit");                
                textSizeLimit = data.GetInt("textSizeLimit");                
            }

        }

        public static InternalMailConfig Instance { get; private set; }

        public readonly int pageSize;

        private readonly Dictionary<ClientRoleType, MailRestrictionsConfigData> mailRestrictionsByPlayerRole;

        public InternalMailConfig()
        {
            Instance = this;
            mailRestrictionsByPlayerRole = new Dictionary<ClientRoleType, MailRestrictionsConfigData>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first so the dictionary exists before it is
        /// filled. Enum.Parse throws on a key that is not a ClientRoleType name, and the cast
        /// throws if a value is not CommandData.
        /// </summary>
        public InternalMailConfig(CommandData data):this()
        {
            Instance = this;
            CommandData restrictions = data.GetCommandData("destinationTypeToRestrictions");
            Dictionary<string, object> dict = restrictions.GetCopyOfDictonary();
            foreach (var item in dict)
            {
                ClientRoleType role = (ClientRoleType)Enum.Parse(typeof(ClientRoleType), item.Key);
                mailRestrictionsByPlayerRole.Add(role, new MailRestrictionsConfigData((CommandData)(item.Value)));
            }
            pageSize = data.GetInt("pageSize");
        }

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException when the current role had no entry in
        /// the config. It does the same for an instance built with the parameterless constructor,
        /// whose dictionary is empty.
        /// </summary>
        public MailRestrictionsConfigData CurrRoleConfig
        {
            get { return mailRestrictionsByPlayerRole[AppGlobalVariables.ClientRole]; }
        }
    }
}
