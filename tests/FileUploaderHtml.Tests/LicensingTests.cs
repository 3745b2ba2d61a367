/*
 * Exercises the licensing layer against the local farm. It covers the feature receivers that patch
 * web.config and register the product, the ProductManager calls that have no licence to work with,
 * and the in-site licence check. The tests share farm state, so parallel runs are disabled for the
 * assembly and the class joins the "site" collection to get the deployed fixture. Console.Error is
 * captured to see which failures are written rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileUploaderHtml.Features.Prirador.FUHtml;
using FileUploaderHtml.Features.Prirador.FUHtml.Reg;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Prirador.Licensing;
using Prirador.Licensing.Helpers;
using Prirador.Licensing.Registration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileUploaderHtml.Tests
{
    [Collection("site")]
    public class LicensingTests
    {
        /// <summary>
        /// The local server id as text; every server-scoped ProductManager call here targets it.
        /// </summary>
        private static readonly string Server = SPServer.Local.Id.ToString();
        /// <summary>
        /// The flattened refusal is the no-licence message followed directly by the trial message,
        /// with no space after the first full stop.
        /// </summary>
        private const string Refusal = "No valid licence was found for FileUploaderHtml.VLicense.The trial period is over and no serial number was registered.";
        private readonly SiteFixture site;

        public LicensingTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Builds receiver properties whose feature definition is read from the
        /// Features/Prirador/FUHtml/Reg folder under the source tree that Host.Program.FindSource
        /// finds.
        /// </summary>
        private static SPFeatureReceiverProperties Reg()
        {
            return new SPFeatureReceiverProperties { Definition = new SPFeatureDefinition(Path.Combine(Host.Program.FindSource(), "Features", "Prirador", "FUHtml", "Reg")) };
        }

        /// <summary>
        /// Runs the action with Console.Error redirected into a buffer and returns what was
        /// written. The finally restores the previous writer even when the action throws, so later
        /// tests keep their error output.
        /// </summary>
        private static string Traced(Action action)
        {
            var was = Console.Error;
            var trace = new StringWriter();
            Console.SetError(trace);
            try { action(); } finally { Console.SetError(was); }
            return trace.ToString();
        }

        [Fact]
        public void InstallAndUpgradeEnsureTheRuntimeLimitsOnceUnderOneOwner()
        {
            // A fresh temp folder with a minimal web.config holding a 4096 limit lets the test see
            // the receivers rewrite the file.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(dir, "web.config"), "<configuration><system.web><httpRuntime maxRequestLength=\"4096\" /></system.web></configuration>");
            // SP_SITE_PATH is saved and restored in finally because the site fixture sets it too
            // and the other tests depend on it.
            var was = Environment.GetEnvironmentVariable("SP_SITE_PATH");
            Environment.SetEnvironmentVariable("SP_SITE_PATH", dir);
            try
            {
                new PriradorEventReceiver().FeatureInstalled(Reg());
                new PriradorEventReceiver().FeatureUpgrading(Reg(), "upgrade", new Dictionary<string, string>());

                // Install and upgrade both ran, yet only two modifications exist under this owner,
                // so a repeated run is expected not to add duplicates.
                Assert.Equal(2, SPWebService.ContentService.WebConfigModifications.Count(m => m.Owner == "Kanban.Owner"));
                Assert.Contains("<httpRuntime maxRequestLength=\"1048576\" executionTimeout=\"3600\" />", File.ReadAllText(Path.Combine(dir, "web.config")));

                File.Delete(Path.Combine(dir, "web.config"));
                // With web.config deleted, the upgrade with null parameters must not throw; the
                // FileNotFoundException only shows up in the trace.
                Assert.Contains("FileNotFoundException", Traced(() => new PriradorEventReceiver().FeatureUpgrading(Reg(), "upgrade", null)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SP_SITE_PATH", was);
            }
        }

        [Fact]
        public void ActivationAddsTheProductsOnceAndDeactivationRemovesThem()
        {
            // Deactivating first gives a known start with the product absent, whatever earlier
            // tests left behind.
            new PriradorFUHtmlEventReceiver().FeatureDeactivating(Reg());
            Assert.DoesNotContain(new ProductRegistration().GetProductsFromFarm(), p => p.SolutionName == "FileUploaderHtml.wsp");

            // The first activation registers the product and its trial check traces a refusal. The
            // second traces nothing and leaves a single entry.
            var trace = Traced(() => new PriradorFUHtmlEventReceiver().FeatureActivated(Reg()));
            Assert.Contains("No valid licence was found for FileUploaderHtml.VLicense.", trace);
            Assert.Empty(Traced(() => new PriradorFUHtmlEventReceiver().FeatureActivated(Reg())));
            var product = Assert.Single(new ProductRegistration().GetProductsFromFarm(), p => p.SolutionName == "FileUploaderHtml.wsp");
            Assert.Equal("FileUploaderHtml.VLicense, FileUploaderHtml", product.LicenseFeatures[0].Assembly);

            new PriradorFUHtmlEventReceiver().FeatureDeactivating(Reg());
            Assert.DoesNotContain(new ProductRegistration().GetProductsFromFarm(), p => p.SolutionName == "FileUploaderHtml.wsp");
            // Activating again at the end keeps the product registered for the other tests in the
            // shared farm.
            new PriradorFUHtmlEventReceiver().FeatureActivated(Reg());
        }

        [Fact]
        public void AFailingTrialCheckIsTracedNotThrown()
        {
            // Removes any Broken.wsp left from an earlier run so that AddProducts starts clean.
            new ProductRegistration().RemoveProducts("<Products><Product><SolutionName>Broken.wsp</SolutionName></Product></Products>");
            var trace = Traced(() => new ProductRegistration().AddProducts(
                "<Products><Product><SolutionName>Broken.wsp</SolutionName><LicenseFeatures><LicenseFeature><Assembly>No.Such.Type</Assembly></LicenseFeature></LicenseFeatures></Product></Products>"));

            // A licence feature naming a type that cannot be loaded makes the trial registration
            // fail; the failure is traced, not thrown, and the product is still stored.
            Assert.Contains("VLM: RegisterTrialLicenses failed", trace);
            Assert.Contains(new ProductRegistration().GetProductsFromFarm(), p => p.SolutionName == "Broken.wsp");
        }

        [Fact]
        public void StatusAndTimeLimitReportNoLicence()
        {
            // With no licence: status 0, time limit -1, no enterprise flag and no prefixes.
            Assert.Equal(0, ProductManager.GetLicenseStatus(typeof(VLicense), Server));
            Assert.Equal(-1, ProductManager.GetLicenseTimeLimit(typeof(VLicense), Server));
            Assert.False(ProductManager.IsEnterpriseLicense(typeof(VLicense), Server));
            Assert.Equal(string.Empty.Length, ProductManager.GetLicensePrefixes("VLicense").Count);
            Assert.Equal("1.6.45.0", ProductManager.GetProductVersion());
        }

        [Fact]
        public void RegisterAndActivateThrowTheFlattenedRefusal()
        {
            // The info holds a name and a serial number, but the contents do not matter, since
            // each of the three calls refuses with the same flattened message.
            var info = new Dictionary<string, string> { { "name", "A" }, { "sn", "SN-1" } };

            Assert.Equal(Refusal, Assert.Throws<Exception>(() => ProductManager.Register(typeof(VLicense), info, Server)).Message);
            Assert.Equal(Refusal, Assert.Throws<Exception>(() => ProductManager.ActivateByCode(typeof(VLicense), "CODE", Server)).Message);
            Assert.Equal(Refusal, Assert.Throws<Exception>(() => ProductManager.ActivateOnline(typeof(VLicense), Server)).Message);
        }

        [Fact]
        public void DeactivationPassesTheRefusalOnAndDeletesNothing()
        {
            // A placeholder value is stored under the server key to show that failed deactivation
            // leaves the property as it was; it is removed at the end.
            var key = LicenseHelper.GenerateSPServerKey();
            SPServer.Local.Properties[key] = "<License />";

            // Unlike register and activate, both deactivation calls let the library's
            // NoLicenseException through unwrapped.
            Assert.Throws<DeployLX.Licensing.v3.NoLicenseException>(() => ProductManager.Deactivate(typeof(VLicense), Server));
            Assert.Throws<DeployLX.Licensing.v3.NoLicenseException>(() => ProductManager.DeactivateOriginal(typeof(VLicense), Server));
            Assert.Equal("<License />", SPServer.Local.Properties[key]);
            SPServer.Local.Properties.Remove(key);
        }

        [Fact]
        public void ActivationInfoNeedsAKnownServerWithALicence()
        {
            // The two messages tell the cases apart: the local server exists but has no licence,
            // while a random id matches no server.
            Assert.Equal("In target server license not exist", Assert.Throws<Exception>(() => ProductManager.GetLicenceActivateInfo(Server, "VLicense")).Message);
            Assert.Equal("Target server not found", Assert.Throws<Exception>(() => ProductManager.GetLicenceActivateInfo(Guid.NewGuid().ToString(), "VLicense")).Message);
            // The machine key is the hash of the local server's MachineProfile.
            Assert.Equal(new MachineProfile(SPServer.Local).Hash, ProductManager.GetMachineKey(Server));
        }

        [Fact]
        public void MissingArgumentsThrowArgumentNull()
        {
            // Null, and for strings also empty, arguments raise ArgumentNullException: null type,
            // empty server, null info, empty code, null server and null product XML.
            Assert.Throws<ArgumentNullException>(() => ProductManager.GetLicenseStatus(null, Server));
            Assert.Throws<ArgumentNullException>(() => ProductManager.GetLicenseTimeLimit(typeof(VLicense), ""));
            Assert.Throws<ArgumentNullException>(() => ProductManager.Register(typeof(VLicense), null, Server));
            Assert.Throws<ArgumentNullException>(() => ProductManager.ActivateByCode(typeof(VLicense), "", Server));
            Assert.Throws<ArgumentNullException>(() => ProductManager.Deactivate(typeof(VLicense), null));
            Assert.Throws<ArgumentNullException>(() => new ProductRegistration().AddProducts(null));
        }

        [Fact]
        public void CheckLicenseWritesOneNoticeAndRefuses()
        {
            // CheckTwice runs inside the site domain because it builds a Page. Splitting into at
            // most three parts keeps any semicolons of the notice HTML in the last part.
            var result = site.Agent.Run(InSiteLicence.CheckTwice, null).Split(new[] { ';' }, 3);

            Assert.Equal("False", result[0]);
            // Two checks into one placeholder still leave one control, so a repeated check does
            // not add a second notice.
            Assert.Equal("1", result[1]);
            Assert.Contains("Your License of HTML5 Bulk File Uploader is expired.", result[2]);
            Assert.Contains("images/FileUploaderHtml/attention.gif' /></td>", result[2]);

            // The parameterless overload returns a success flag and a message as a tuple instead
            // of writing controls.
            var check = new VLicense().CheckLicense();
            Assert.False(check.Item1);
            Assert.Equal("No valid licence was found for FileUploaderHtml.VLicense.", check.Item2);
        }
    }
}
