// Stand-in for DeployLX.Licensing.v3, a commercial licence library that no registry here serves.
// It always refuses: validation throws NoLicenseException with a record saying why, as a
// System.ComponentModel LicenseProvider it grants nothing, the embedded licence file holds no
// licence, and activation and deactivation fail. No key, setting or date makes it grant.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace DeployLX.Licensing.v3
{
    public class ValidationRecord
    {
        public ValidationRecord(string message) { Message = message; SubRecords = new List<ValidationRecord>(); }
        public string Message { get; private set; }
        public List<ValidationRecord> SubRecords { get; private set; }
    }

    public class NoLicenseException : LicenseException
    {
        public NoLicenseException(Type type, string message, params ValidationRecord[] records)
            : base(type, null, message)
        {
            ValidationRecords = new List<ValidationRecord>(records);
        }
        public List<ValidationRecord> ValidationRecords { get; private set; }
    }

    public class LicenseValidationRequestInfo
    {
        public LicenseValidationRequestInfo() { RegistrationInfo = new Dictionary<string, string>(); }
        public bool DisableCache { get; set; }
        public bool OnlyOriginal { get; set; }
        public bool RegisterNow { get; set; }
        public bool ActivateOnline { get; set; }
        public string ServerId { get; set; }
        public string ActivateCode { get; set; }
        public Dictionary<string, string> RegistrationInfo { get; private set; }
    }

    public class SerialNumberInfo
    {
        public string Prefix { get; set; }
    }

    public class TimeMonitor
    {
        public TimeSpan TimeRemaining { get; set; }
    }

    /// <summary>A licence as a licence file would hold it; this stand-in never hands one out.</summary>
    public class SecureLicense : License
    {
        internal SecureLicense() { RegistrationInfo = new Dictionary<string, string>(); SerialNumberInfo = new SerialNumberInfo(); }
        public override string LicenseKey { get { return SerialNumber; } }
        public string SerialNumber { get; private set; }
        public string Type { get; private set; }
        public Dictionary<string, string> RegistrationInfo { get; private set; }
        public SerialNumberInfo SerialNumberInfo { get; private set; }
        public bool IsStillEncrypted { get; private set; }
        public bool IsTrial { get; private set; }
        public bool IsUnlocked { get; private set; }
        public bool IsActivated { get; private set; }
        public bool CanUnlockBySerial { get; private set; }
        public LicenseFile LicenseFile { get; internal set; }
        public TimeMonitor GetTimeMonitor() { return null; }
        public void ReloadWithKey(byte[] key) { throw new NoLicenseException(null, "The licence key was refused.", new ValidationRecord("The licence key was refused.")); }
        public override void Dispose() { }
    }

    public class LicenseFile
    {
        public LicenseFile() { Licenses = new List<SecureLicense>(); }
        public List<SecureLicense> Licenses { get; private set; }

        /// <summary>Reads a licence file; this stand-in accepts none of the licences in it.</summary>
        public void FromXmlString(string xml)
        {
            new System.Xml.XmlDocument().LoadXml(xml);
        }

        public void Delete(bool deleteCopies, bool deleteFromStorage)
        {
            throw new InvalidOperationException("No licence file to delete.");
        }
    }

    public class SecureLicenseContext
    {
        public byte[] _sessionKey;
        public byte[] _license;

        public SecureLicenseContext(object instance, Type activatorType, object extra, LicenseValidationRequestInfo info, StackTrace trace)
        {
        }
    }

    /// <summary>The licence manager and LicenseProvider; it refuses every request.</summary>
    public class SecureLicenseManager : LicenseProvider
    {
        public static SecureLicense Validate(object instance, Type type, LicenseValidationRequestInfo info)
        {
            var why = new ValidationRecord("No valid licence was found for " + (type == null ? "the product" : type.FullName) + ".");
            why.SubRecords.Add(new ValidationRecord("The trial period is over and no serial number was registered."));
            throw new NoLicenseException(type, why.Message, why);
        }

        public static void Deactivate(SecureLicense license, object instance, Type type, LicenseValidationRequestInfo info)
        {
            throw new NoLicenseException(type, "Deactivation failed: no activated licence.", new ValidationRecord("Deactivation failed: no activated licence."));
        }

        public static LicenseFile GetEmbeddedLicense(Type type)
        {
            return new LicenseFile();
        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            try
            {
                return Validate(instance, type, new LicenseValidationRequestInfo());
            }
            catch (NoLicenseException)
            {
                if (allowExceptions)
                    throw;
                return null;
            }
        }
    }
}
