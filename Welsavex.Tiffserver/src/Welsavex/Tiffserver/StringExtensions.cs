using System;
using System.Collections;
using System.Collections.Generic;

namespace Welsavex.Tiffserver
{
    /* Simple extension method to assist with replacing only the first part of a keyword in our generated PowerShell script.
     * CommandLine assumes the second half of the keyword is valid, so just replacing the entire word would cause errors.
     * For example {path} is allowed in CommandLine but {pat} results in an error.
     */
    public static class StringExtensions
    {
        /// <summary>
        /// Only the first match is replaced, so later occurrences stay. For example, replacing
        /// "{path}" with "x" in "{path}{path}" gives "x{path}". A null or empty original returns an
        /// empty string.
        /// </summary>
        public static string ReplaceFirstOccurrance(this string original, string oldValue, string newValue)
        {
            if (String.IsNullOrEmpty(original))
                return String.Empty;

            if (String.IsNullOrEmpty(oldValue))
                return original;

            // A null newValue removes the match instead of inserting text.
            if (String.IsNullOrEmpty(newValue))
                newValue = String.Empty;

            // This IndexOf overload compares using the current culture.
            int loc = original.IndexOf(oldValue);

            if (loc < 0)
                return original;

            return original.Remove(loc, oldValue.Length).Insert(loc, newValue);
        }
    }

    /// <summary>
    /// Orders pages by page_number, and by page_directory when the page numbers are equal.
    /// </summary>
    public sealed class cmp_t2p_page : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            T2P_PAGE page1 = x as T2P_PAGE;
            T2P_PAGE page2 = y as T2P_PAGE;

            // These checks run only in Debug builds. In Release, a non-T2P_PAGE argument fails on
            // the dereference below.
            System.Diagnostics.Debug.Assert(page1 != null);
            System.Diagnostics.Debug.Assert(page2 != null);

            int result = page1.page_number - page2.page_number;
            if (0 == result)
            {
                result = page1.page_directory - page2.page_directory;
            }

            return result;
        }
    }
}
