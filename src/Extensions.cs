using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvirex.SyncSide
{
    public static class Extensions
    {


        /// <summary>
        /// convert M or F or U to Male, Female or Unknown
        /// </summary>
        /// <param name="sex"></param>
        /// <returns></returns>
        public static string ConvertSLSexToGender(this string sex)
        {
            // Matches ignoring case. A null sex throws. Values not listed are returned unchanged,
            // in their original case.
            switch (sex.ToLower())
            {
                case "gaweca":
                    return "Male";
                case "weca":
                    return "Female";
                case "f":
                    return "Female";
                case "m":
                    return "Male";
                case "u":
                    return "Unknown";
                case "":
                    return "";
                default:
                    return sex;
            }
        }


        /// <summary>
        /// Quick Conversion from System.DbNull to null or null to DbNull.Value
        /// </summary>
        /// <param name="obj">the object to be converted</param>
        /// <returns>if object is DbNull then null else object</returns>
        public static object DbNullToNull(this object obj)
        {
            if (obj == null || obj is DBNull) return null;
            return obj;

        }



        /// <summary>
        /// If the JSON String is an empty List, return empty string instead.
        /// </summary>
        /// <param name="obj">the object to be converted</param>
        /// <returns>if object is a json string, return it, but if it is an empty list, return an empty string.</returns>
        public static string ToStringFromObject(this object obj)
        {
            if (obj == null) return "";

            var s = obj.ToString().Trim();
            // Only the exact trimmed text "[]" becomes empty. An empty object such as "{}" is
            // returned as is.
            return s == "[]" ? "" : s;
        }

        /// <summary>
        /// Quick Conversion from System.DbNull to null or null to DbNull.Value
        /// </summary>
        /// <param name="obj">the object to be converted</param>
        /// <returns>if object is DbNull then null else object</returns>
        public static object NullToDbNull(this object obj)
        {
            return obj == null ? DBNull.Value : obj;
        }

        /// <summary>
        /// Extension Method to check if the object is DBNull
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>true if object is dbnull otherwise false</returns>
        public static bool IsDbNull(this object obj)
        {
            return obj is DBNull;
        }

        /// <summary>
        /// Given a Null, replace it with a default if possible.  Supports only casting to primitives.  Acts like a SqlNullReplace
        /// </summary>
        /// <typeparam name="T">required to be a primitive</typeparam>
        /// <param name="obj">Nullable Object</param>
        /// <param name="defaultValue">What to default to, optional.  If not supplied, returns the default of the primitive object</param>
        /// <returns>casted object of type T</returns>
        public static T DefaultIfNull<T>(this T? obj, T defaultValue = default(T)) where T : struct
        {
            return obj ?? defaultValue;
        }






        /// <summary>
        /// Gets the Name of the Enum
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string EnumToString(this System.Enum obj)
        {
            return Enum.GetName(obj.GetType(), obj);
        }

        /// <summary>
        /// Walks down to the innermost exception. Returns ex itself when it has no inner exception;
        /// a null ex throws.
        /// </summary>
        public static Exception GetInnerException(this Exception ex)
        {
            var cur = ex;
            while (cur.InnerException != null) cur = cur.InnerException;
            return cur;
        }
    }
}
