using System;
using System.Windows;
using System.Reflection;

namespace ZalneVia
{
    /// <summary>
    /// 프로그램 버젼정보 가져오는 함수모음 클래스
    /// </summary>
    public class ApplicationDetails
    {
        /// <summary>
        /// Backing caches shared by every caller; a getter only overwrites its field when the
        /// attribute is found, so a value read once survives later lookups that find nothing.
        /// </summary>
        static string companyName = string.Empty;
        static string productVersion = string.Empty;
        static string productName = string.Empty;
        static string copyRightsDetail = string.Empty;
        static string productTitle = string.Empty;
        static string productDescription = string.Empty;

        /// <summary>
        /// 프로그램 회사(닉네임)명
        /// </summary>
        public static string CompanyName
        {
            get
            {
                // GetEntryAssembly can return null, for example when the process was not started
                // from a managed executable; the null check below then skips the lookup and
                // returns the cached field.
                Assembly mainAssembly = Assembly.GetEntryAssembly();
                if (mainAssembly != null)
                {
                    // The false argument limits the search to attributes declared directly on the
                    // assembly, and when several are present only the first element is used.
                    object[] customAttributtes = mainAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                    if (customAttributtes != null && customAttributtes.Length > 0)
                    {
                        companyName = ((AssemblyCompanyAttribute)customAttributtes[0]).Company;
                    }
                    // Turns a null Company value into an empty string so callers can concatenate
                    // or compare the result without a null check.
                    if (string.IsNullOrEmpty(companyName))
                    {
                        companyName = String.Empty;
                    }
                }
                return companyName;
            }
        }
        /// <summary>
        /// 프로그램 버젼 문자열
        /// </summary>
        public static string ProductVersion
        {
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }
        /// <summary>
        /// 프로그램 이름
        /// </summary>
        public static string ProductName
        {
            get
            {
                Assembly mainAssembly = Assembly.GetEntryAssembly();
                if (mainAssembly != null)
                {
                    // Same lookup pattern as CompanyName, applied to AssemblyProductAttribute.
                    object[] customAttributtes = mainAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                    if (customAttributtes != null && customAttributtes.Length > 0)
                    {
                        productName = ((AssemblyProductAttribute)customAttributtes[0]).Product;
                    }
                    if (string.IsNullOrEmpty(productName))
                    {
                        productName = String.Empty;
                    }
                }
                return productName;
            }
        }
        /// <summary>
        /// 프로그램 저작권 상세정보
        /// </summary>
        public static string CopyRightsDetail
        {
            get
            {
                Assembly mainAssembly = Assembly.GetEntryAssembly();
                if (mainAssembly != null)
                {
                    object[] customAttributtes = mainAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                    if (customAttributtes != null && customAttributtes.Length > 0)
                    {
                        copyRightsDetail = ((AssemblyCopyrightAttribute)customAttributtes[0]).Copyright;
                    }
                    if (string.IsNullOrEmpty(copyRightsDetail))
                    {
                        copyRightsDetail = String.Empty;
                    }
                }
                return copyRightsDetail;
            }
        }
        /// <summary>
        /// 프로그램 타이틀
        /// </summary>
        public static string ProductTitle
        {
            get
            {
                Assembly mainAssembly = Assembly.GetEntryAssembly();
                if (mainAssembly != null)
                {
                    object[] customAttributtes = mainAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                    if (customAttributtes != null && customAttributtes.Length > 0)
                    {
                        // The title attribute is separate from the product attribute, so
                        // ProductTitle and ProductName can differ.
                        productTitle = ((AssemblyTitleAttribute)customAttributtes[0]).Title;
                    }
                    if (string.IsNullOrEmpty(productTitle))
                    {
                        productTitle = String.Empty;
                    }
                }
                return productTitle;
            }
        }
        /// <summary>
        /// 프로그램 설명
        /// </summary>
        public static string ProductDescription
        {
            get
            {
                Assembly mainAssembly = Assembly.GetEntryAssembly();
                if (mainAssembly != null)
                {
                    object[] customAttributtes = mainAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                    if (customAttributtes != null && customAttributtes.Length > 0)
                    {
                        productDescription = ((AssemblyDescriptionAttribute)customAttributtes[0]).Description;
                    }
                    if (string.IsNullOrEmpty(productDescription))
                    {
                        productDescription = String.Empty;
                    }
                }
                return productDescription;
            }
        }

    }

}
