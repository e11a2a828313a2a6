/*
 * Serializable record of one mail contact (name, avatar, contact list type and selection flags),
 * filled directly, from a server CommandData, or with a random placeholder name.
 */
using System;
using System.Xml.Serialization;
using Astrolords.Datatypes;

namespace AstroLords.Domain.InternalMail
{
   [Serializable]
	public class ContactInfo
	{
		public ContactListType contactType;
		public string contactName;
		public string avatarName;
		public bool lettersChecked;
	   
		public bool IsStartChecked;
		public bool IsChecked;
	   
	   public ContactInfo()
      {
	   }

		public ContactInfo(string contactName, string avatarName)
		{
			this.contactName = contactName;
			this.avatarName = avatarName;
		}

		public ContactInfo(string contactName, string avatarName, bool lettersChecked)
		{
			this.contactName = contactName;
			this.avatarName = avatarName;
			this.lettersChecked = lettersChecked;
		}
	   
	   /// <summary>
	   /// Builds a contact with no avatar whose name is a random number from 1000 to 4999 followed
	   /// by "man", e.g. 2731 gives "2731man"; the argument's value is never read.
	   /// </summary>
	   public ContactInfo(bool fake)
	   {
	      System.Random r = new System.Random();
	      contactName = r.Next(1000,5000).ToString() + "man";
	   }

		public ContactInfo(CommandData data)
		{
			this.contactName = data.GetString("name");
			this.avatarName = data.GetString("avatar");
		}

		override public string ToString()
		{
			return String.Format("Contact[ {0} : {1} ]",contactName,avatarName);
		}
	}
}
