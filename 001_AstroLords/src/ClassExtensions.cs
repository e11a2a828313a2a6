/*
 * Extension helpers for angles, null checks, collection dumps, logging, min/max picks, scene
 * objects, NGUI sliders, and duration, date and resource text. The duration formatters read
 * localised unit suffixes through the four key fields. ToDayHourMinutesSecondsString builds its
 * text through AddPosition, which shares a first-item flag and a position counter with it by
 * reference. The rest stand alone, apart from SetVisible using ForEach and SetLayerRecursively
 * handing off to its private Transform overload. The lower-case helpers at the end are extension
 * forms of the GameObjectUtils, NGUIUtils, AppUtils, ArrayUtils and DictionaryUtils helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

public static class ClassExtensions
{
	/// <summary>
	/// Localisation keys for the unit suffixes that follow each number in the duration strings.
	/// </summary>
	private static string ShortDayKey = "SHORT_DAY_TITLE";
	private static string ShortHourKey = "SHORT_HOUR_TITLE";
	private static string ShortMinuteKey = "SHORT_MINUTE_TITLE";
	private static string ShortSecondKey = "SHORT_SECOND_TITLE";
	
	
	
	/// <summary>
	/// Shifts by whole turns into [-π, π], with both ends kept as they are; for example 7 becomes
	/// about 0.717.
	/// </summary>
	public static float NormalizeAngleRad( this float value )
	{
		while( value > Mathf.PI )
			value -= 2 * Mathf.PI;
		while( value < -Mathf.PI )
			value += 2 * Mathf.PI;
		return value;
	}
	
	/// <summary>
	/// Same as the radian version in degrees: 370 becomes 10 and -190 becomes 170, while exactly
	/// 180 stays 180.
	/// </summary>
	public static float NormalizeAngleDeg( this float value )
	{
		while( value > 180.0f )
			value -= 360.0f;
		while( value < -180.0f )
			value += 360.0f;
		return value;
	}
	
	public static int Any( this IEnumerable ienumerable )
	{
		foreach(var next in ienumerable)
		{
			return (int)next;
		}
		
		return -1;
	}
	
	
	public static void CheckForNullReference<T>( this T reference ) where T : class
	{
		if( reference == null )
		{
			throw new NullReferenceException( String.Format( "Variable of type: {0} is null.", typeof( T ).Name ) );
		}
	}
	
	/// <summary>
	/// The extension target is ignored; only the second argument is checked, and the message names
	/// its static type.
	/// </summary>
	public static void CheckForNullReference<T>( this object whatever, T reference ) where T : class
	{
		if( reference == null )
		{
			throw new NullReferenceException( String.Format( "Variable of type: {0} is null.", typeof( T ).Name ) );
		}
	}
	
	/// <summary>
	/// Each item is followed by "; ", including the last; an empty sequence gives null, not an
	/// empty string.
	/// </summary>
	public static string ToStringEx( this IEnumerable enumeration )
	{
		var sb = new StringBuilder();
		foreach( var next in enumeration )
		{
			sb.Append( next );
			sb.Append( "; ");
		}
		
		if( sb.Length > 0 )
			return sb.ToString();
		
		return null;
	}
	
	
	public static string[] ToStringArray( this Array array )
	{
		var toReturn = new List<string>();
		
		foreach( var member in array )
		{
			toReturn.Add( member.ToString() );
		}
		
		return toReturn.ToArray();
	}
	
	/// <summary>
	/// Writes "key = value; " for each entry in the hashtable's own key order; an empty table gives
	/// null.
	/// </summary>
	public static string ToStringEx( this Hashtable hashtable )
	{
		var sb = new StringBuilder();
		foreach( var key in hashtable.Keys )
		{
			sb.Append( key );
			sb.Append( " = " );
			sb.Append( hashtable[key] );
			sb.Append( "; ");
		}
		
		if( sb.Length > 0 )
			return sb.ToString();
		
		return null;
	}
	
	
	
	/// <summary>
	/// Null or empty text is dropped, so nothing is logged for it.
	/// </summary>
	public static void ToLog( this string text )
	{
		if( string.IsNullOrEmpty( text ) )
		{
			return;
		}
		
		Debug.Log( text );
	}
	
	public static void ToLog( this string text, string prepend )
	{
		if( string.IsNullOrEmpty( text ) )
		{
			return;
		}
		
		// The prefix and the text are separated by a tab.
		Debug.Log( string.Format( "{0}\t{1}", prepend, text ) );
	}
	
	/// <summary>
	/// Throws on a null sequence; SetVisible uses this to walk the renderer arrays.
	/// </summary>
	public static void ForEach<T>( this IEnumerable<T> enumeration, Action<T> method )
	{
		if( enumeration == null )
		{
			throw new ArgumentNullException( "enumeration" );
		}
		
		foreach( var next in enumeration )
		{
			method( next );
		}
	}
	
	
	/// <summary>
	/// Only a strictly smaller key replaces the current pick, so ties keep the earliest item; keys
	/// 3, 1, 1 return the first item keyed 1. An empty sequence returns default(T1).
	/// </summary>
	public static T1 WhereMin<T1, T2>( this IEnumerable<T1> a, Func<T1, T2> func ) where T2 : IComparable<T2>
	{
		T2 min = default( T2 );
		T1 output = default( T1 );
		bool first = true;
		
		foreach( var c in a )
		{
			var computed = func( c );
			// The first flag makes the first item win whatever default(T2) compares as.
			if( computed.CompareTo( min ) == -1 || first )
			{
				min = computed;
				output = c;
				first = false;
			}
		}
		
		return output;
	}
	
	/// <summary>
	/// Mirror of WhereMin: a strictly larger key replaces the pick, ties keep the earliest, and an
	/// empty sequence returns default(T1).
	/// </summary>
	public static T1 WhereMax<T1, T2>( this IEnumerable<T1> a, Func<T1, T2> func ) where T2 : IComparable<T2>
	{
		T2 max = default( T2 );
		T1 output = default( T1 );
		bool first = true;
		
		foreach( var c in a )
		{
			var computed = func( c );
			if( computed.CompareTo( max ) == 1 || first )
			{
				max = computed;
				output = c;
				first = false;
			}
		}
		
		return output;
	}
	
	public static bool IsNullOrEmpty( this string text )
	{
		return string.IsNullOrEmpty( text );
	}
	
	public static void SetTransparent( this GameObject gameObject, bool transparent )
	{
		var meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach( var mesh in meshes )
		{
			// Reading material gives each renderer its own material instance, so the alpha change
			// touches only this object.
			var color = mesh.material.color;
			color.a = transparent ? .5f : 1f;
			mesh.material.color = color;
		}
	}
	
	public static void SetVisible( this  GameObject gameObject, bool isVisible )
	{
		var meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
		meshes.ForEach( r => r.enabled = isVisible );
	}
	
	public static void SetVisible( this MonoBehaviour gameObject, bool isVisible )
	{
		var meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
		meshes.ForEach( r => r.enabled = isVisible );
	}
	
	/// <summary>
	/// Setting transform.parent keeps the world pose, so the local position and rotation are saved
	/// first and restored afterwards. This keeps the child's offset relative to its new parent;
	/// scale is not restored.
	/// </summary>
	public static void SetParent( this GameObject child, GameObject parent )
	{
		var rot = child.transform.localRotation;
		var pos = child.transform.localPosition;
		
		child.transform.parent = parent.transform;
		
		child.transform.localPosition = pos;
		child.transform.localRotation = rot;
	}
	
	public static Transform GetActiveChild( this Transform transform )
	{
		// The first child in child order whose own active flag is set wins; an active flag on the
		// parent is not considered.
		for( int i = 0; i < transform.childCount; ++i)
		{
			if( transform.GetChild(i).gameObject.activeSelf )
			{
				return transform.GetChild(i);
			}
		}
		
		return null;
	}
	
	public static void SetLayerRecursively( this GameObject go, int layer )
	{
		go.layer = layer;
		var trans = go.transform;
		for( int i=0; i<trans.GetChildCount(); ++i )
		{
			// A Transform argument selects the private overload below, which carries on down the
			// hierarchy.
			SetLayerRecursively( trans.GetChild( i ), layer );
		}
	}
	
	private static void SetLayerRecursively( this Transform transform, int layer )
	{
		transform.gameObject.layer = layer;
		for( int i=0; i<transform.GetChildCount(); ++i )
		{
			SetLayerRecursively( transform.GetChild( i ), layer );
		}
	}
	
	public static string GetFullName(this MonoBehaviour obj)
    {
	    return GetParentFullName(obj.transform);
    }

	public static string GetFullName( this GameObject obj )
	{
		return GetParentFullName( obj.transform );
	}
	
	/// <summary>
	/// Builds the path from the root down, joined by backslashes, for example Root\Panel\Button.
	/// </summary>
	private static string GetParentFullName ( Transform obj )
	{
		if (obj.parent == null)
	        return obj.name;

	    return GetParentFullName(obj.parent) + '\\' + obj.name;
	}
	
	public static int IntValue(this UISlider slider)
	{
		if (slider.numberOfSteps == 0)
			return (int)slider.sliderValue;
		
		// Maps 0..1 onto step indices: with 5 steps, 0.6 × 4 = 2.4 rounds to 2, then is clamped to
		// 0..4.
		return Mathf.Clamp(Mathf.RoundToInt(slider.sliderValue * (slider.numberOfSteps - 1)), 0, slider.numberOfSteps - 1);
	}
	
	public static void SetIntValue(this UISlider slider, int val)
	{
		if (slider.numberOfSteps == 0)
		{
			slider.sliderValue = 0;
			return;
		}
		
		// Inverse of IntValue: with 5 steps, index 2 gives 2 / 4 = 0.5.
		slider.sliderValue = (float)val / (float)(slider.numberOfSteps - 1);
	}
	
	public static T GetComponentInParents<T>( this Transform tr ) where T : MonoBehaviour
	{
		// Starts at tr itself and then walks up the parents, returning null once past the root.
		while( true )
		{
			if( tr == null )
				return null;
			
			var component = tr.GetComponent<T>();
			if( component != null )
				return component;
			
			tr = tr.parent;
		}
	}
	
	[System.Obsolete]
	public static string ToMinutesSecondsMillisecondsString( this long val )
	{
		// Input is milliseconds: 125034 gives 2 minutes, then 5034 splits into 5 s and 34 ms, so
		// "02:05:034".
		long minutes = val / 60000;
		val = val % 60000;
		long seconds = val / 1000;
		long ms = val % 1000;
		
		return string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, ms);
	}
	
	[System.Obsolete]
	public static string ToDayHourMinutesString( this long val )
	{
		// Milliseconds are turned into ticks; only the largest nonzero units (days, hours or
		// minutes) are shown, and seconds are always left out.
		var diff = new TimeSpan( val * TimeSpan.TicksPerMillisecond );
		if( diff.Days >= 1 )
		{
			return string.Format( "{0}{3}:{1}{4}:{2}{5}",
			                     diff.Days, diff.Hours, diff.Minutes,
			                     AstroLordsLocalization.getValue( ShortDayKey ), AstroLordsLocalization.getValue( ShortHourKey ),
			                     AstroLordsLocalization.getValue( ShortMinuteKey ) );
		}
		
		if( diff.Hours >= 1 )
		{
			return string.Format( "{0}{2}:{1}{3}",
			                     diff.Hours, diff.Minutes,
			                     AstroLordsLocalization.getValue( ShortHourKey ), AstroLordsLocalization.getValue( ShortMinuteKey ) );
		}
		
		return string.Format( "{0}{1}", diff.Minutes, AstroLordsLocalization.getValue( ShortMinuteKey ) );
	}
	
	private static void AddPosition( StringBuilder sb, int count, string key, int maxPositions, ref bool first, ref int currPosition )
	{
		// Leading zero units are skipped, but once something has been written, zeros are kept; 1
		// day 0 hours 5 minutes gives "1d 0h 5m"-style text.
		if( count < 1 && first ) return;

		// Stops after maxPositions units, so the default of 3 drops seconds when days are present.
		if( currPosition >= maxPositions ) return;

		if( !first && sb.Length > 0 )
		{
			sb.Append( " " );
		}
		else
		{
			first = false;
		}

		sb.Append( count );
		sb.Append( AstroLordsLocalization.getValue( key ) );
		currPosition++;
	}

	public static string ToDayHourMinutesSecondsString( this long val, int maxPositions = 3 )
	{
		var diff = new TimeSpan( val * TimeSpan.TicksPerMillisecond );
		int currPosition = 0;

		bool first = true;

		var sb = new StringBuilder();

		AddPosition( sb, diff.Days, ShortDayKey, maxPositions, ref first, ref currPosition );
		AddPosition( sb, diff.Hours, ShortHourKey, maxPositions, ref first, ref currPosition );
		AddPosition( sb, diff.Minutes, ShortMinuteKey, maxPositions, ref first, ref currPosition );
		AddPosition( sb, diff.Seconds, ShortSecondKey, maxPositions, ref first, ref currPosition );

		if( currPosition == 0 )
		{
			// Clearing first lets the zero pass the leading-zero guard, so durations under one
			// second show as 0 seconds rather than an empty string.
			first = false;
			AddPosition( sb, 0, "SHORT_SECOND_TITLE", maxPositions, ref first, ref currPosition );
		}

		return sb.ToString();
	}
	
	public static string ToDateTimeString( this long val )
	{
		return string.Format( "{0:dd MM yyyy  HH:mm:ss}", AppUtils.dateByTimestamp(val) );
	}

	public static string ToTimeString( this long val )
	{
		return string.Format( "{0:HH:mm:ss}",  AppUtils.dateByTimestamp(val) );
	}

	public static string ToSecondsMillisecondsString( this long val )
	{
		long seconds = val / 1000;
		// Seconds are not wrapped into minutes: 61234 gives "61:234".
		long ms = val - seconds * 1000;
		
		return string.Format("{0:00}:{1:000}", seconds, ms);
	}
	
	public static ArrayList ToArrayList<T>( this IEnumerable<T> val )
	{
		ArrayList toReturn = new ArrayList();
		
		foreach( var t in val )
		{
			toReturn.Add( t );
		}
		
		return toReturn;
	}
	
	public static string ToResourceString( this int count )
	{
		// Values below 10000 are shown in full; above that, integer division truncates, so 12345
		// gives "12K" and 2500000 gives "2M".
		if( count < 10000 )
		{
			return count.ToString();
		}
		
		if( count < 1000000 )
		{
			return ( count / 1000 ).ToString() + "K";
		}
		
		return ( count / 1000000 ).ToString() + "M";
	}

	public static void setActive( this GameObject gameObject, bool active )
	{
		GameObjectUtils.setActive( gameObject, active );
	}
	
	public static void setActive( this Component component, bool active )
	{
		GameObjectUtils.setActive( component, active );
	}
	
	public static GameObject recursiveChildByName( this GameObject parent, string name )
	{
		return GameObjectUtils.recursiveChildByName( parent, name );
	}
	
	public static Transform recursiveChildByName( this Transform parent, string name )
	{
		var child = GameObjectUtils.recursiveChildByName( parent, name );
		return child != null ? child.transform : null;
	}
	
	/// <summary>
	/// Inactive descendants are included, so that objects hidden by an earlier call can be shown again.
	/// </summary>
	public static GameObject[] recursiveChildsByName( this GameObject parent, string name )
	{
		return GameObjectUtils.recursiveChildsByName( parent, name, true ).ToArray();
	}
	
	public static GameObject[] recursiveChildsContainsName( this GameObject parent, string text )
	{
		return GameObjectUtils.recursiveChildsContainsName( parent, text );
	}
	
	public static Transform childByName( this Transform parent, string name )
	{
		return GameObjectUtils.childByName( parent, name );
	}
	
	/// <summary>
	/// The first child in child order, or null for an object without children.
	/// </summary>
	public static Transform firstChildInObject( this Transform transform )
	{
		return transform.childCount > 0 ? transform.GetChild( 0 ) : null;
	}
	
	/// <summary>
	/// The object's scale in the world: its own scale times that of every parent.
	/// </summary>
	public static Vector3 getScaleByObject( this Transform transform )
	{
		return transform.lossyScale;
	}
	
	public static void setScale( this GameObject gameObject, float scale )
	{
		GameObjectUtils.setScale( gameObject, scale );
	}
	
	public static void setScale( this Transform transform, float scale )
	{
		GameObjectUtils.setScale( transform, scale );
	}
	
	public static void setYScale( this Transform transform, float y )
	{
		GameObjectUtils.setYScale( transform, y );
	}
	
	public static void setLocalYPosition( this GameObject gameObject, float y )
	{
		GameObjectUtils.setLocalYPosition( gameObject, y );
	}
	
	public static void setLocalZPosition( this Transform transform, float z )
	{
		GameObjectUtils.setLocalZPosition( transform, z );
	}
	
	/// <summary>
	/// Sets the rotation about the local z axis in degrees, keeping the other two angles.
	/// </summary>
	public static void setLocalZRotate( this Transform transform, float angle )
	{
		var angles = transform.localEulerAngles;
		angles.z = angle;
		transform.localEulerAngles = angles;
	}
	
	public static void setLayerRecursevly( this GameObject go, int layer )
	{
		go.SetLayerRecursively( layer );
	}
	
	public static Bounds CalculateRelativeWidgetBounds( this Transform transform )
	{
		return NGUIMath.CalculateRelativeWidgetBounds( transform );
	}
	
	public static void RepositionAfterSmallDelay( this IRepositionable table )
	{
		MonoBehaviourInstance.RepositionAfterSmallDelay( table );
	}
	
	public static void ClampSpriteScaleRelatively( this UISprite sprite, float maxX, float maxY, bool enlarge = true )
	{
		NGUIUtils.ClampSpriteScaleRelatively( sprite, maxX, maxY, enlarge );
	}
	
	/// <summary>
	/// Fits the sprite into a square of that side.
	/// </summary>
	public static void ClampSpriteScaleRelatively( this UISprite sprite, float maxSize )
	{
		NGUIUtils.ClampSpriteScaleRelatively( sprite, maxSize, maxSize );
	}
	
	public static void AdjustViewsCount<T>( this List<T> views, GameObject parent, T prefab, int count, bool enable = false, int sortingOffset = 0 ) where T : Component
	{
		AppUtils.AdjustViewsCount( views, parent, prefab, count, enable, sortingOffset );
	}
	
	public static T[] sortByString<T>( this T[] array, Func<T, string> key )
	{
		return ArrayUtils.sortByString( array, key );
	}
	
	public static List<TValue> convertToList<TKey, TValue>( this Dictionary<TKey, TValue> dictionary )
	{
		return DictionaryUtils.convertToList( dictionary );
	}
	
	public static DateTime dateByTimestampWithoutZone( this long timestamp )
	{
		return AppUtils.dateByTimestampWithoutZone( timestamp );
	}
	
	public static UnityEngine.Object Instantiate( this UnityEngine.Object original, bool performanceApproved )
	{
		return ClassUtils.Instantiate( original, performanceApproved );
	}
}