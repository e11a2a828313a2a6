/*
 * Static helpers turn dotted version strings into a digit-only integer and back, and compare two
 * dotted versions part by part. The component also holds a static Instance field and an empty
 * CheckUpdate.
 */
using UnityEngine;
using System;

public class UpdaterLogic : MonoBehaviour {
	public static UpdaterLogic Instance;

	// Convert string version to int
	public static int StringVersionToObsoleteInt(string version){
		version = version.Replace (".",string.Empty);
		return Int32.Parse(version);
	}
	
	// Convert int version to string 
	public static string ObsoleteIntVersionToString(int versionInt){
		string versionStr = versionInt.ToString();
		// Walking from the end, a dot goes before every digit but the first, so 123 becomes
		// "1.2.3".
		for (int i = versionStr.Length - 1; i > 0; i--) {
			versionStr = versionStr.Insert(i, ".");
		}
		return versionStr;
	}
	
	public static bool VersionGreaterEqual(string version1, string version2){
		string[] version1d = version1.Split('.');
		string[] version2d = version2.Split('.');
		// Only the parts both strings share are compared as numbers, and the first unequal pair
		// decides, so "1.10" against "1.9" returns true; equal shared parts also return true.
		for(var i = 0; i < Mathf.Min(version1d.Length, version2d.Length); i++){
			var vers1 = Int32.Parse(version1d[i]);
			var vers2 = Int32.Parse(version2d[i]);
			if (vers1 < vers2)
				return false;
			if (vers1 > vers2)
				return true;
		}
		return true;
	}
	
	public void CheckUpdate() {
		
	}
}
