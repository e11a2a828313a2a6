/*
 * Extends ProfileModel so that replacing avatars, personal and profile data, saved and recently
 * finished repeats, lords or the general panel info stores the value and then reports this model
 * and the property name. No assigned object is linked back to the model, so these setters report
 * replacements only, not changes inside the assigned objects.
 */
using NLog;
using Staticdata.Account;
using ClientCommon.ErrorHandling;
using Datatypes.Context;
using Staticdata.Profile;
using Staticdata.Common;
using AstroLords.Domain.InternalMail;
using ClientCommon.Account;
using ClientCommon.Profile;
using AstroLords.Domain.Map;
using AstroLords.Domain.Profile;
using AstroLords.Domain.Storage;
using ClientCommon.Context.LocalEvents;
using ClientCommon.ErrorHandling.UI;
using System.Collections.Generic;
using ClientCommon.Context;
using AstroLords.Domain.Repeat;
using AstroLords.Domain;
using ClientCommon.Repeating;
using Staticdata.Auth;
using AstroLords.UI.Profile.Domain;
using System;


using UnityEngine;
using ClientCommon.ErrorHandling.Domain;
using AstroLords;
using AstroLords.Domain.Account;
using AstroLords.Domain.Chat;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.OortCloud;
using Datatypes.Staticdata;
namespace BindingDynamicAssembly
{
[Serializable]
public class BindingProfileModel : ProfileModel
{

	public BindingProfileModel () : base()
	{


	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_UserAvatars(List<ContactInfo> value)
	{
		base.UserAvatars = value;
		Binding.dataModelChanged (this, "UserAvatars");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_personalData(PersonalData value)
	{
		base.personalData = value;
		Binding.dataModelChanged (this, "personalData");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_profileData(ProfileData value)
	{
		base.profileData = value;
		Binding.dataModelChanged (this, "profileData");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_SavedRepeats(List<RepeatInfo> value)
	{
		// SavedRepeats and RecentlyFinishedRepeats are separate lists. Moving a repeat between
		// them takes two assignments and sends two notices.
		base.SavedRepeats = value;
		Binding.dataModelChanged (this, "SavedRepeats");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_RecentlyFinishedRepeats(List<RepeatInfo> value)
	{
		base.RecentlyFinishedRepeats = value;
		Binding.dataModelChanged (this, "RecentlyFinishedRepeats");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_Lords(List<LordInfo> value)
	{
		// This setter does not link the lords to the profile. Only the replaced list is reported.
		base.Lords = value;
		Binding.dataModelChanged (this, "Lords");
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void set_GeneralPanelInfo(GeneralPanelBuilderInfo value)
	{
		// A null panel info is stored and reported like any other value.
		base.GeneralPanelInfo = value;
		Binding.dataModelChanged (this, "GeneralPanelInfo");
	}

}

}
