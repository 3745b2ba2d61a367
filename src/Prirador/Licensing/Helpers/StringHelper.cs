/*
 * String helpers that split an assembly string at its first comma and flatten an exception into
 * display text, expanding license validation records with HTML line breaks.
 */
namespace Prirador.Licensing.Helpers
{
    using System;

    using DeployLX.Licensing.v3;

    public class StringHelper
    {
        internal static string GetFullNameAssemblyFromAssemblyString(string assembly)
        {
            int index = assembly.IndexOf(',');
            string fullNameAssemble = assembly.Substring(index + 1);
            if (!string.IsNullOrEmpty(fullNameAssemble))
            {
                return fullNameAssemble;
            }

            throw new Exception();
        }

        internal static string GetActivatorNameFromAssemblyString(string assembly)
        {
            var nameAssemblyAndToken = assembly.Split(',');
            if (!string.IsNullOrEmpty(nameAssemblyAndToken[0]))
            {
                return nameAssemblyAndToken[0];
            }

            throw new Exception();
        }

        /// <summary>
        /// Null gives an empty string, and an exception with no inner exception gives its own
        /// message. Only an inner NoLicenseException is expanded: each record's message, then its
        /// non-null sub-record messages after ": ", ending in "&lt;/br&gt;".
        /// </summary>
        internal static string GetStringFromException(Exception ex)
        {
            var resultString = string.Empty;
            if (ex == null)
            {
                return resultString;
            }

            if (ex.InnerException == null)
            {
                return ex.Message;
            }

            var nEx = ex.InnerException as NoLicenseException;
            if (nEx == null)
            {
                return ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }

            foreach (ValidationRecord record in nEx.ValidationRecords)
            {
                resultString = resultString + record.Message + " ";
                if (record.SubRecords.Count > 0)
                {
                    resultString += ": ";
                    foreach (ValidationRecord subRecord in record.SubRecords)
                    {
                        if (subRecord != null)
                        {
                            resultString = resultString + subRecord.Message + " ";
                        }
                    }

                    resultString += "</br>";
                }
                else
                {
                    resultString += "</br>";
                }
            }

            return resultString;
        }
    }
}
