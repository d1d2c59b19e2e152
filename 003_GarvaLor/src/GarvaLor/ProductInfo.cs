/*
 * Classes that XmlSerializer maps to and from a ProductInfo XML document holding a
 * TimeFilterUniform number, product details with license counts, and a product list.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarvaLor
{
	[XmlRoot("ProductInfo")]
	public class ProductInfo
	{
        [XmlElement("TimeFilterUniform")]
        public int TimeFilterUniform { get; set; }
        /// <summary>
        /// XmlElement on a list writes each item as its own element directly under the root, with
        /// no wrapping element, and reading collects them back in document order.
        /// </summary>
        [XmlElement("ProductDetail")]
		public List<ProductDetail> ProductDetail { get; set; }
        [XmlElement("Product")]
        public List<Product> ProductList { get; set; }
	}

    public class Product
    {
        [XmlElement("ProductCode")]
        public string ProductCode { get; set; }
        [XmlElement("ProductName")]
        public string ProductName { get; set; }
        [XmlElement("ProductAttr")]
        public string ProductAttr { get; set; }
    }

    [Serializable]
	public class ProductDetail
	{
        [XmlElement("ProductName")]
		public string ProductName { get; set; }
        [XmlElement("LicenseCount")]
        public int LicenseCount { get; set; }
        [XmlElement("Comment")]
        public string Comment { get; set; }
	}

    
}
