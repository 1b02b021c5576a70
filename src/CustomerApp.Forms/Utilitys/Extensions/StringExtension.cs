/*
 * Checks whether a string holds any non-whitespace text, and parses JSON object text, using that
 * check to return null for null or blank input instead of attempting a parse.
 */
using Newtonsoft.Json.Linq;
using System;

namespace CustomerApp.Utilitys.Extensions
{
    public static class StringExtension
    {
        public static Boolean IsNotNull(this String Input)
        {
            try
            {
                if (Input != null)
                {
                    // Trimming turns whitespace-only input into "", so "   " returns false just as
                    // null and "" do.
                    Input = Input.Trim();
                    if (Input != "")
                    {
                        if (!string.IsNullOrEmpty(Input) && !string.IsNullOrWhiteSpace(Input))
                        {
                            return true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                else { return false; }
            }
            catch (Exception e)
            {
                throw new Exception("StringExtension Error : " + e.Message);
            }
        }

        public static JObject JObjectParse(this String input)
        {
            try
            {
                // Extension calls work on a null receiver, so null input reaches IsNotNull and
                // yields null here rather than throwing.
                if (input.IsNotNull())
                {
                    return JObject.Parse(input);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                throw new Exception("JObjectParse Error : " + e.Message);
            }
        }
    }
}
