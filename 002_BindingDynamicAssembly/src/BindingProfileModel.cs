/*
 * Extends ProfileModel so that replacing avatars, personal and profile data, saved and recently
 * finished repeats, lords or the general panel info stores the value and then reports this model
 * and the property name. No assigned object is linked back to the model, so these setters report
 * replacements only, not changes inside the assigned objects.
 */
using NLog;
using AstroLords.Domain.InternalMail;
using AstroLords.Domain.Profile;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.UI.Profile.Domain;
using System;


using UnityEngine;
using AstroLords;
using AstroLords.Domain.Account;
using AstroLords.Domain.Hangar.Starbase;
using AstroLords.Domain.OortCloud;
namespace BindingDynamicAssembly
{
[Serializable]
public class BindingProfileModel : ProfileModel
{

	public BindingProfileModel () : base()
	{


	}

	public override List<ContactInfo> UserAvatars { set
	{
		base.UserAvatars = value;
		Binding.dataModelChanged (this, "UserAvatars");
	} }

	public override PersonalData personalData { set
	{
		base.personalData = value;
		Binding.dataModelChanged (this, "personalData");
	} }

	public override ProfileData profileData { set
	{
		base.profileData = value;
		Binding.dataModelChanged (this, "profileData");
	} }

	public override List<RepeatInfo> SavedRepeats { set
	{
		// SavedRepeats and RecentlyFinishedRepeats are separate lists. Moving a repeat between
		// them takes two assignments and sends two notices.
		base.SavedRepeats = value;
		Binding.dataModelChanged (this, "SavedRepeats");
	} }

	public override List<RepeatInfo> RecentlyFinishedRepeats { set
	{
		base.RecentlyFinishedRepeats = value;
		Binding.dataModelChanged (this, "RecentlyFinishedRepeats");
	} }

	public override List<LordInfo> Lords { set
	{
		// This setter does not link the lords to the profile. Only the replaced list is reported.
		base.Lords = value;
		Binding.dataModelChanged (this, "Lords");
	} }

	public override GeneralPanelBuilderInfo GeneralPanelInfo { set
	{
		// A null panel info is stored and reported like any other value.
		base.GeneralPanelInfo = value;
		Binding.dataModelChanged (this, "GeneralPanelInfo");
	} }

}

}
