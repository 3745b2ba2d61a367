using Microsoft.SharePoint;
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Prirador.Licensing.Registration;
using System.Xml;
using System.IO;

namespace FileUploaderHtml.Features.Prirador.FUHtml.Reg
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("c5a155aa-22c6-4a79-a297-ed828b39ee1b")]
    public class PriradorFUHtmlEventReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Registers the products listed in the feature's Products.xml when the feature is activated.
        /// </summary>
        /// <param name="properties">An <see cref="T:Microsoft.SharePoint.SPFeatureReceiverProperties"></see> object that represents the properties of the event which is being handled.</param>
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // Products.xml is read from the Products subfolder of the feature's installed folder.
            // A missing file throws and fails activation.
            string directory = properties.Definition.RootDirectory;
            string file = Path.Combine(directory, @"Products\Products.xml");
            XmlDocument doc = new XmlDocument();
            // External DTDs and entities are not resolved while loading.
            doc.XmlResolver = null;
            doc.Load(file);                
            ProductRegistration registration = new ProductRegistration();
            // The whole document is handed over as one XML string.
            registration.AddProducts(doc.OuterXml);          
        }

        /// <summary>
        /// Removes the products listed in the feature's Products.xml when the feature is deactivating.
        /// </summary>
        /// <param name="properties">An <see cref="T:Microsoft.SharePoint.SPFeatureReceiverProperties"></see> object that represents the properties of the event which is being handled.</param>
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            // Reads the same file as activation, so the products removed match the current file
            // content, not necessarily what was added.
            string directory = properties.Definition.RootDirectory;
            string file = Path.Combine(directory, @"Products\Products.xml");
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            ProductRegistration registration = new ProductRegistration();
            registration.RemoveProducts(doc.OuterXml);
        }
    }
}
