/*
 * Wraps SecureLicenseManager for product licenses tied to a SharePoint farm server. Each
 * validation builds a LicenseValidationRequestInfo that carries the server id with caching
 * disabled. Its flags (register, activate by code, activate online, only original) select the
 * operation. Failures are traced, and the registration and activation methods rethrow them, with
 * license exceptions flattened into one message. Licenses stored as server properties are found
 * through GetServer and a LicenseHelper key. Licenses are decrypted with the current context
 * before their registration data or serial prefixes are read.
 */
namespace Prirador.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Text;
    using DeployLX.Licensing.v3;
    using Helpers;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;

// ReSharper disable once CheckNamespace
    public static class ProductManager
    {
        #region constants

        /// <summary>
        /// Keys used for registration input and for the dictionary built by GetLicenceActivateInfo.
        /// Register maps the "sn" input onto the request's "serialNumber" entry.
        /// </summary>
        private const string SerialNumberKey = "sn";
        private const string MachineKey = "mc";
        private const string NameKey = "name";
        private const string OrganizationKey = "organization";
        private const string EmailKey = "email";
        private const string PrefixKey = "prefix";

        #endregion

        /// <summary>
        /// Loads the serialized license file and returns data from the first license that has a
        /// serial number after decryption. The list is always in the order name, organization,
        /// serial number, email, prefix, which GetLicenceActivateInfo reads by index. Returns null
        /// when no license has a serial number.
        /// </summary>
        private static List<string> GetInformationAboutLicense(string xml, string typeName)
        {
            var context = GetCurrentContext(typeName);
            var licenseFile = new LicenseFile();
            licenseFile.FromXmlString(xml);
            foreach (SecureLicense secureLicense in licenseFile.Licenses)
            {
                DecryptLicense(secureLicense, context);
                if (!string.IsNullOrEmpty(secureLicense.SerialNumber))
                {
                    return new List<string>
                    {
                        secureLicense.RegistrationInfo[NameKey],
                        secureLicense.RegistrationInfo[OrganizationKey],
                        secureLicense.SerialNumber,
                        secureLicense.RegistrationInfo[EmailKey],
                        secureLicense.SerialNumberInfo.Prefix
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the activator type by simple name in this assembly. No match gives a null type,
        /// and more than one match makes SingleOrDefault throw. StackTrace(1, false) skips this
        /// method's own frame.
        /// </summary>
        private static SecureLicenseContext GetCurrentContext(string typeName)
        {
            var activatorType = Assembly.GetExecutingAssembly().GetTypes().SingleOrDefault(t => t.Name == typeName);

            return new SecureLicenseContext(null, activatorType, null, new LicenseValidationRequestInfo(), new StackTrace(1, false));
        }

        /// <summary>
        /// Leaves the license untouched when it is not a SecureLicense, the context has no session
        /// key, the caller check fails or the license is already decrypted. Otherwise it decrypts
        /// the context's license bytes with the session key and reloads the license with the
        /// result. The decrypted bytes are cleared in finally, so they are wiped even when
        /// ReloadWithKey throws.
        /// </summary>
        private static void DecryptLicense(object lic, SecureLicenseContext context)
        {
            var license = lic as SecureLicense;
            if (license == null || context._sessionKey == null)
            {
                return;
            }

            if (!Check.CheckCalledByThisAssembly() || !license.IsStillEncrypted)
            {
                return;
            }

            byte[] licensekey = null;
            try
            {
                using (RijndaelManaged rijndael = new RijndaelManaged())
                {
                    rijndael.IV = new byte[16];
                    rijndael.Key = context._sessionKey;

                    licensekey = rijndael.CreateDecryptor().TransformFinalBlock(context._license, 0, context._license.Length);
                }

                license.ReloadWithKey(licensekey);
            }
            finally
            {
                if (licensekey != null)
                {
                    Array.Clear(licensekey, 0, licensekey.Length);
                }
            }
        }

        /// <summary>
        /// Validates for the given server with caching off and returns the library's result.
        /// Exceptions from Validate reach the caller.
        /// </summary>
        private static object GetLicense(Type activatorType, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            LicenseValidationRequestInfo req = new LicenseValidationRequestInfo()
            {
                DisableCache = true,
                ServerId = serverID
            };

            return SecureLicenseManager.Validate(null, activatorType, req);
        }

        /// <summary>
        /// Same as GetLicense but with OnlyOriginal set, restricting the request to the original
        /// license.
        /// </summary>
        private static object GetOriginalLicense(Type activatorType, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            LicenseValidationRequestInfo req = new LicenseValidationRequestInfo()
            {
                OnlyOriginal = true,
                DisableCache = true,
                ServerId = serverID
            };

            return SecureLicenseManager.Validate(null, activatorType, req);
        }

        /// <summary>
        /// In enterprise mode a fixed key replaces the per-server key from LicenseHelper. The value
        /// stored under that key is the serialized license, and a missing property throws.
        /// </summary>
        private static string GetServerProperty(SPServer server)
        {
            var hashKey = LicenseHelper.GenerateSPServerKey();
            if (LicenseHelper.IsEnterprise())
            {
                hashKey = "TorbeRelEnterpriseLicense";
            }

            if (PersistedStorage.IsPropertyExist(server, hashKey))
            {
                return server.Properties[hashKey].ToString();
            }

            throw new Exception("In target server license not exist");
        }

        /// <summary>
        /// Compares each farm server's Guid string with serverID by exact, case-sensitive equality,
        /// so the id must be in Guid.ToString()'s default lower-case hyphenated form. No match
        /// throws.
        /// </summary>
        private static SPServer GetServer(string serverID)
        {
            SPServer server = null;

            foreach (SPServer farmServer in SPFarm.Local.Servers)
            {
                if (farmServer.Id.ToString() == serverID)
                {
                    server = farmServer;
                }
            }

            if (server == null)
            {
                throw new Exception("Target server not found");
            }

            return server;
        }

        /// <summary>
        /// Picks the storage key from the activator type's name: "ELicense" uses the fixed
        /// enterprise key, and any other name uses the per-server key. It then removes that
        /// property from the server, and GetServer throws when serverID matches no farm server.
        /// </summary>
        private static void RemoveLicenseFile(string serverID, Type activatorType)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            var hashKey = string.Empty;
            if (activatorType.Name.Equals("ELicense"))
            {
                hashKey = "TorbeRelEnterpriseLicense";
            }
            else
            {
                hashKey = LicenseHelper.GenerateSPServerKey();
            }

            PersistedStorage.RemoveProperty(GetServer(serverID), hashKey);
        }

        /// <summary>
        /// Concatenates record and sub-record messages with no separator, skipping any message
        /// already contained in the text so far. Records "A", "AB" and "B" give "AAB": "AB" is not
        /// yet present, but "B" then is.
        /// </summary>
        private static Exception GenerateException(NoLicenseException nEx)
        {
            var builder = new StringBuilder();
            foreach (ValidationRecord record in nEx.ValidationRecords)
            {
                if (!builder.ToString().Contains(record.Message))
                {
                    builder.Append(record.Message);
                }

                foreach (ValidationRecord subRecord in record.SubRecords)
                {
                    if (!builder.ToString().Contains(subRecord.Message))
                    {
                        builder.Append(subRecord.Message);
                    }
                }
            }

            return new Exception(builder.ToString());
        }

        /// <summary>
        /// Traces the full exception first. A NoLicenseException becomes a plain Exception with the
        /// flattened messages, and anything else is returned unchanged for the caller to throw.
        /// </summary>
        private static Exception ExternalGenerateException(Exception ex)
        {
            PriradorTraceProvider.WriteTrace(ex.ToString());

            var nEx = ex as NoLicenseException;
            return nEx != null ? GenerateException(nEx) : ex;
        }

        #region public methods

        /// <summary>
        /// Returns 0 when validation throws (message traced) or gives null. Otherwise the checks
        /// run in order: still encrypted gives 2, trial gives 1, non-trial but not unlocked gives
        /// 2, unlocked but not activated gives 3, and unlocked and activated gives 4.
        /// </summary>
        public static int GetLicenseStatus(Type activatorType, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            LicenseValidationRequestInfo req = new LicenseValidationRequestInfo()
            {
                DisableCache = true,
                ServerId = serverID
            };

            SecureLicense license;
            try
            {
                license = SecureLicenseManager.Validate(null, activatorType, req);
            }
            catch (Exception ex)
            {
                PriradorTraceProvider.WriteTrace(ex.Message);
                return 0;
            }

            if (license == null)
            {
                return 0;
            }

            var slicense = license as SecureLicense;

            if (slicense.IsStillEncrypted)
            {
                return 2;
            }

            if (!slicense.IsTrial)
            {
                if (slicense.IsUnlocked)
                {
                    if (slicense.IsActivated)
                    {
                        return 4;
                    }

                    return 3;
                }

                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Returns -1 when validation throws, yields no license, or the license has no time
        /// monitor. Otherwise it returns the remaining whole days, truncated toward zero, so 2.9
        /// days gives 2 and -0.5 gives 0.
        /// </summary>
        public static int GetLicenseTimeLimit(Type activatorType, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            var result = -1;

            LicenseValidationRequestInfo req = new LicenseValidationRequestInfo()
            {
                DisableCache = true,
                ServerId = serverID
            };

            SecureLicense license = null;

            try
            {
                license = (SecureLicense)SecureLicenseManager.Validate(null, activatorType, req);
            }
            catch (Exception ex)
            {
                PriradorTraceProvider.WriteTrace(ex.Message);
            }

            if (license != null)
            {
                var info = license.GetTimeMonitor();
                if (info != null)
                {
                    result = (int)info.TimeRemaining.TotalDays;
                }
            }

            return result;
        }

        /// <summary>
        /// When a license is found, a failed deactivation is only traced, and the license file is
        /// deleted regardless. With no license, the stored server property is removed directly.
        /// Exceptions from GetLicense propagate.
        /// </summary>
        public static void Deactivate(Type activatorType, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            var license = (SecureLicense)GetLicense(activatorType, serverID);

            if (license != null)
            {
                try
                {
                    SecureLicenseManager.Deactivate(license, null, activatorType, null);
                }
                catch (Exception ex)
                {
                    PriradorTraceProvider.WriteTrace("VLM: Deactivate failed " + ex.ToString());
                }

                license.LicenseFile.Delete(false, true);
            }
            else
            {
                RemoveLicenseFile(serverID, activatorType);
            }
        }

        /// <summary>
        /// Copies only the keys present in inputInfo onto the request; absent keys leave those
        /// entries unset. Returns true when validation yields a license, and any failure is
        /// rethrown through ExternalGenerateException.
        /// </summary>
        public static bool Register(Type activatorType, Dictionary<string, string> inputInfo, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (inputInfo == null)
            {
                throw new ArgumentNullException("inputInfo");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            LicenseValidationRequestInfo req = new LicenseValidationRequestInfo()
            {
                ServerId = serverID,
                RegisterNow = true,
                DisableCache = true,

            };

            if (inputInfo.ContainsKey(NameKey))
            {
                req.RegistrationInfo[NameKey] = inputInfo[NameKey];
            }

            if (inputInfo.ContainsKey(OrganizationKey))
            {
                req.RegistrationInfo[OrganizationKey] = inputInfo[OrganizationKey];
            }

            if (inputInfo.ContainsKey(SerialNumberKey))
            {
                req.RegistrationInfo["serialNumber"] = inputInfo[SerialNumberKey];
            }

            if (inputInfo.ContainsKey(EmailKey))
            {
                req.RegistrationInfo[EmailKey] = inputInfo[EmailKey];
            }

            try
            {
                return SecureLicenseManager.Validate(null, activatorType, req) != null;
            }
            catch (Exception ex)
            {
                throw ExternalGenerateException(ex);
            }
        }

        /// <summary>
        /// A null or trial result throws inside the try, so it is traced and rethrown like any
        /// validation error. The method either returns true or throws.
        /// </summary>
        public static bool ActivateByCode(Type activatorType, string activateCode, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(activateCode))
            {
                throw new ArgumentNullException("activateCode");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            LicenseValidationRequestInfo req = new LicenseValidationRequestInfo()
            {
                ServerId = serverID,
                ActivateCode = activateCode,
                DisableCache = true
            };

            SecureLicense license = null;
            try
            {
                license = SecureLicenseManager.Validate(null, activatorType, req);

                if (license == null || license.IsTrial)
                {
                    throw new Exception("Activation failed");
                }

                return true;
            }
            catch (Exception ex)
            {
                throw ExternalGenerateException(ex);
            }
        }

        /// <summary>
        /// Reads the serialized license stored on the server and extracts its registration data. It
        /// adds the server's machine profile hash under the "mc" key, and throws when the server or
        /// its stored license is not found.
        /// </summary>
        public static Dictionary<string, string> GetLicenceActivateInfo(string serverID, string typeName)
        {
            var dic = new Dictionary<string, string>();
            var server = GetServer(serverID);

            var serializedLicense = GetServerProperty(server);
            var licenseInformation = GetInformationAboutLicense(serializedLicense, typeName);
            dic.Add(NameKey, licenseInformation[0]);
            dic.Add(OrganizationKey, licenseInformation[1]);
            dic.Add(SerialNumberKey, licenseInformation[2]);
            dic.Add(EmailKey, licenseInformation[3]);
            dic.Add(PrefixKey, licenseInformation[4]);
            dic.Add(MachineKey, new MachineProfile(server).Hash);

            return dic;
        }

        /// <summary>
        /// Machine profile hash for the farm server with this id; throws when no server matches.
        /// </summary>
        public static string GetMachineKey(string serverID)
        {
            var server = GetServer(serverID);
            return new MachineProfile(server).Hash;
        }

        /// <summary>
        /// Same flow as ActivateByCode, but the request asks for online activation instead of a
        /// code.
        /// </summary>
        public static bool ActivateOnline(Type activatorType, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            LicenseValidationRequestInfo req = new LicenseValidationRequestInfo()
            {
                ServerId = serverID,
                ActivateOnline = true,
                DisableCache = true
            };

            SecureLicense license = null;
            try
            {
                license = SecureLicenseManager.Validate(null, activatorType, req);

                if (license == null || license.IsTrial)
                {
                    throw new Exception("Activation failed");
                }

                return true;
            }
            catch (Exception ex)
            {
                throw ExternalGenerateException(ex);
            }
        }

        /// <summary>
        /// Reads the named type's embedded license file and decrypts each license. It collects the
        /// serial-number prefix of each license that can be unlocked by serial, keeping order and
        /// duplicates.
        /// </summary>
        public static List<string> GetLicensePrefixes(string typeName)
        {
            var context = GetCurrentContext(typeName);
            var activatorType = Assembly.GetExecutingAssembly().GetTypes().SingleOrDefault(t => t.Name == typeName);

            if (activatorType == null)
            {
                throw new NullReferenceException("GetLicensePrefixes: type null");
            }

            var licenseFile = SecureLicenseManager.GetEmbeddedLicense(activatorType);

            var list = new List<string>();
            foreach (SecureLicense lic in licenseFile.Licenses)
            {
                DecryptLicense(lic, context);
                if (!lic.CanUnlockBySerial)
                {
                    continue;
                }

                list.Add(lic.SerialNumberInfo.Prefix);
            }

            return list;
        }

        /// <summary>
        /// Takes the file version from the assembly file's version resource, which is read
        /// separately from the assembly version.
        /// </summary>
        public static string GetProductVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return fileVersionInfo.FileVersion;
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public static bool IsSupportEnterprise()
        {
            return true;
        }

        /// <summary>
        /// Ignores both arguments and reports only LicenseHelper's enterprise setting.
        /// </summary>
        public static bool IsEnterpriseLicense(Type activatorType, string serverID)
        {
            return LicenseHelper.IsEnterprise();
        }

        /// <summary>
        /// Returns the original license's type only when it is activated or unlocked. Otherwise, or
        /// when no license is found, it returns an empty string.
        /// </summary>
        public static string GetActivatedOriginalLicenseName(Type activatorType, string serverID)
        {
            var license = GetOriginalLicense(activatorType, serverID) as SecureLicense;
            if (license == null)
            {
                return string.Empty;
            }

            if (license.IsActivated || license.IsUnlocked)
            {
                return license.Type;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same as Deactivate but for the original license, selected with OnlyOriginal.
        /// </summary>
        public static void DeactivateOriginal(Type activatorType, string serverID)
        {
            if (activatorType == null)
            {
                throw new ArgumentNullException("activatorType");
            }

            if (string.IsNullOrEmpty(serverID))
            {
                throw new ArgumentNullException("serverID");
            }

            var license = (SecureLicense)GetOriginalLicense(activatorType, serverID);

            if (license != null)
            {
                try
                {
                    SecureLicenseManager.Deactivate(license, null, activatorType, null);
                }
                catch (Exception ex)
                {
                    PriradorTraceProvider.WriteTrace("VLM: DeactivateOriginal failed " + ex.ToString());
                }

                license.LicenseFile.Delete(false, true);
            }
            else
            {
                RemoveLicenseFile(serverID, activatorType);
            }
        }

        #endregion
    }
}
