// Part of the SharePoint 2013 stand-in: feature receivers and the properties a deploy hands them.
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public class SPFeatureDefinition
    {
        public SPFeatureDefinition(string rootDirectory) { RootDirectory = rootDirectory; }
        public string RootDirectory { get; private set; }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeatureDefinition Definition { get; set; }
    }

    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureInstalled(SPFeatureReceiverProperties properties) { }
        public virtual void FeatureUpgrading(SPFeatureReceiverProperties properties, string upgradeActionName, IDictionary<string, string> parameters) { }
    }
}
