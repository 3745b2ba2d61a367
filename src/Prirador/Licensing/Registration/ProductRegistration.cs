/*
 * Keeps the farm-wide list of registered products as XML in one farm property. The model is a
 * Products root holding Product entries with their license features and components. AddProducts
 * merges new entries by SolutionName, writes the list back and then calls each new product's
 * license class. RemoveProducts filters entries out and rewrites the property, and GetProduct
 * looks one up.
 */
namespace Prirador.Licensing.Registration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;

    using Helpers;

    /// <summary>
    /// XmlRoot gives the serialized list the root element "Products" instead of a name derived from
    /// the class.
    /// </summary>
    [XmlRoot(ElementName = "Products")]
    public class PriradorProducts : List<Product>
    {
    }

    public class Product
    {
        public string Name { get; set; }

        public string SolutionName { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public string Version { get; set; }

        public LicenseFeatures LicenseFeatures { get; set; }

        public Components Components { get; set; }
    }

    public class LicenseFeatures : List<LicenseFeature>
    {
    }

    public class LicenseFeature
    {
        public string Assembly { get; set; }
    }

    public class Components : List<Component>
    {
    }

    public class Component
    {
        public string Name { get; set; }
    }

// ReSharper disable once CheckNamespace
    internal class ProductRegistration
    {
        /// <summary>
        /// Only products whose SolutionName is absent from the farm list are added, and existing
        /// entries are never updated. The property is written only when something is new, and two
        /// new entries sharing a SolutionName are both added.
        /// </summary>
        internal void AddProducts(string productsXml)
        {
            if (string.IsNullOrEmpty(productsXml))
            {
                throw new ArgumentNullException("productsXml");
            }

            PriradorProducts farmProducts = GetProductsFromFarm();

            PriradorProducts newProducts = GetProductsFromXml(productsXml);
            var uninstalledProducts = newProducts.Where(a => !farmProducts.Any(fp => fp.SolutionName.Equals(a.SolutionName))).ToList();

            if (uninstalledProducts.Any())
            {
                farmProducts.AddRange(uninstalledProducts);
                SetFarmProducts(farmProducts);
                this.RegisterTrialLicenses(uninstalledProducts);
            }
        }

        /// <summary>
        /// Treats the first license feature's Assembly value as an assembly-qualified type name,
        /// creates an instance with its parameterless constructor and calls CheckLicense on it. A
        /// failure for one product (no features, unknown type, missing method) is traced, and the
        /// loop moves on.
        /// </summary>
        private void RegisterTrialLicenses(IEnumerable<Product> newProducts)
        {
            foreach (var product in newProducts)
            {
                try
                {
                    LicenseFeature feature = product.LicenseFeatures[0];
                    Type licenseManager = Type.GetType(feature.Assembly);
                    object instance = Activator.CreateInstance(licenseManager);
                    licenseManager.InvokeMember("CheckLicense", BindingFlags.InvokeMethod, null, instance, new object[0]);
                }
                catch (Exception ex)
                {
                    PriradorTraceProvider.WriteTrace("VLM: RegisterTrialLicenses failed " + ex.Message);
                }
            }
        }

        private void SetFarmProducts(PriradorProducts products)
        {
            if (products != null)
            {
                SPFarmUtility.AddSPFarmProperty("TORBEREL_LICENSED_PRODUCTS", ConvertProductsToXml(products));
            }
        }

        /// <summary>
        /// A missing or empty property yields an empty list, so the first AddProducts starts from
        /// nothing.
        /// </summary>
        public PriradorProducts GetProductsFromFarm()
        {
            var resultProperty = SPFarmUtility.GetSPFarmProperty("TORBEREL_LICENSED_PRODUCTS");
            return !string.IsNullOrEmpty(resultProperty) ? GetProductsFromXml(resultProperty) : new PriradorProducts();
        }

        private PriradorProducts GetProductsFromXml(string productsXml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PriradorProducts));
            StringReader reader = new StringReader(productsXml);
            return (PriradorProducts)serializer.Deserialize(reader);
        }

        private string ConvertProductsToXml(PriradorProducts products)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PriradorProducts));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, products);
            return writer.ToString();
        }

        /// <summary>
        /// Rewrites the property even when no product matched. Matching uses case-sensitive
        /// SolutionName equality.
        /// </summary>
        internal void RemoveProducts(string productsXml)
        {
            if (string.IsNullOrEmpty(productsXml))
            {
                throw new ArgumentNullException("productsXml");
            }

            PriradorProducts farmProducts = GetProductsFromFarm();
            PriradorProducts removingProducts = GetProductsFromXml(productsXml);

            IEnumerable<Product> result = from fp in farmProducts
                                          where !removingProducts.Any(rp => rp.SolutionName.Equals(fp.SolutionName))
                                          select fp;

            // result is a deferred query over the list read from the farm; AddRange evaluates it
            // here.
            farmProducts = new PriradorProducts();
            farmProducts.AddRange(result);
            SetFarmProducts(farmProducts);
        }

        /// <summary>
        /// First product with exactly this SolutionName, or null.
        /// </summary>
        internal Product GetProduct(string solutionName)
        {
            PriradorProducts farmProducts = GetProductsFromFarm();

            return farmProducts.FirstOrDefault(p => p.SolutionName.Equals(solutionName));
        }
    }
}
