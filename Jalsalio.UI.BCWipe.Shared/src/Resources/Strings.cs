/*
 * Holds the product web page addresses as constants and the support mail templates as static
 * properties, for other code to open or format.
 */
namespace Jalsalio.UI.BCWipe.Shared.Resources
{
    public class Strings
    {

        public const string WebPageOnlineShop = "http://www.vendor.example/online-shop/wiping";
        /// <summary>
        /// This address carries its own percent-encoded query string, including an encoded back
        /// link, so it has to be used as it is and not encoded again.
        /// </summary>
        public const string WebPageLicenseDefault = "https://order.shareit.com/cart/add?vendorid=YOUR_VENDOR_ID&PRODUCT%5BYOUR_PRODUCT_ID%5D=1&cartcoupon=1&backlink=https%3A//www.vendor.example/online-shop/";

        public const string WebPageBCWipe = "http://www.vendor.example/data-wiping/wipe-files-bcwipe";
        public const string WebPageBCWipeDownload = "http://www.vendor.example/download/bcwipe";
        public const string WebPageBCWipeEnterpriseSales = "http://www.vendor.example/buy-bcwipe";
        public const string WebPageBCWipeHomeFAQ = "http://www.vendor.example/faqs-bcwipe-home-edition";
        public const string WebPageBCWipeMigrateToEnterprise = "http://www.vendor.example/migrate-to-bcwipe-enterprise";

        public const string WebPagePrivacyGuardUpdate = "http://www.vendor.example/jalsalio-product-release-notes-bcwipe-privacy-guard-windows-10-and-windows-11";

        /// <summary>
        /// Each mail template has a {0} placeholder in the subject for string.Format to fill; these
        /// are read-only properties returning the same literal each time, not constants.
        /// </summary>
        public static string EmailJalsalioSupportBCWipe => "mailto:support@vendor.example?subject=BCWipe {0}";
        public static string EmailJalsalioSupportPrivacyGuard => "mailto:support@vendor.example?subject=BCWipe Privacy Guard {0}";
        public static string EmailJalsalioSupportUtilityApp => "mailto:support@vendor.example?subject=Jalsalio UI utility application {0}";
    }
}
