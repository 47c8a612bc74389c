/*
 * Maps between enum members and their Description attribute text by reflection over the enum's
 * fields.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ZenmeTra.XML
{
	public class EnumHelper<T>
	{
		/// <summary>
		/// GetEnum by its Attribute Description
		/// </summary>
		/// <param name="desc">The Description Attribute of the given Enum</param>
		/// <returns>Enum for Description</returns>
		public static T getEnumFromDesc(string desc)
		{
		    var type = typeof(T);
		 
		    // A field with a Description is matched only by that text, and a field without one
		    // only by its name. No match returns default(T), the zero value. Example: a member Red
		    // with Description "rot" is found by "rot" but not by "Red".
		    foreach (FieldInfo f in type.GetFields()) 
		    {
		        var descAttrs = Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)) as DescriptionAttribute;
		
		        if (descAttrs != null) 
		        {
		            if (descAttrs.Description == desc)
		                return (T) f.GetValue(null);
		        } 
		        else 
		        {
		            if (f.Name == desc)
		                return (T) f.GetValue(null);
		        }
		    }
		 
		    return default(T);
		}
		
		/// <summary>
		/// Get Description Attribute from Enum
		/// </summary>
		/// <param name="enumValue"></param>
		/// <returns>String, Attribut description</returns>
		public static string GetDescFromEnum(Enum enumValue)
		{
			// A combined flags value or an undefined number has no field by that name, so it
			// yields an empty string, as does a member without a Description.
			FieldInfo fi = enumValue.GetType().GetField(enumValue.ToString());
			if(null != fi) 
			{
				object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), true);
	        	if (attributes != null && attributes.Length > 0)
	            	return ((DescriptionAttribute)attributes[0]).Description;	
			}
	        return string.Empty;
		}
	}
}
