// Stands in for Unity IAP's receipt validation: no store key is held, so every receipt is refused.
using System;

namespace UnityEngine.Purchasing.Security
{
    public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public string transactionID { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }
        public string purchaseToken { get; private set; }
    }

    // The obfuscated Google Play public key of a store-registered app; this one has none.
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("No store key: the receipt can't be verified");
        }
    }
}
