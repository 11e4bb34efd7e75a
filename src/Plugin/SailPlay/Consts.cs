/*
 * Fixed keys and display names for the SailPlay discount and payment systems.
 */
namespace Plugin.SailPlay
{
    public static class Consts
    {
        public const string SailPlayDiscountSystemKey = "sailplay discount";
        public const string SailPlayDiscountSystemName = "SailPlay discount";
        public const string SailPlaySystemKey = "sailplaypay";
        public const string SailPlaySystemName = "SailPlay Pay";
        /// <summary>
        /// Passed to AuthenticateByPin each time ICredentials is resolved.
        /// </summary>
        public const string IikoUserPin = "YOUR_IIKO_USER_PIN";
    }
}
