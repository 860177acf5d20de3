// Stand-in for Plugin.InAppBilling (2.x): Plugin.InAppBilling(.Abstractions) (CrossInAppBilling, IInAppBilling, IInAppBillingVerifyPurchase, InAppBillingPurchase, ItemType...) - members the app calls; the store answers unpaid, signature checks are real.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    /// <summary>
    /// Imitates the billing plugin with a store that has no products and completes no purchase.
    /// Only purchases added through MarkOwned come back, signed with a key made for each instance.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Only InAppPurchase exists here. The plugin also has Subscription.
        /// </summary>
        InAppPurchase,
    }

    public enum PurchaseError
    {
        BillingUnavailable,
        AppStoreUnavailable,
        PaymentNotAllowed,
        PaymentInvalid
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message) { PurchaseError = error; }

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public interface IInAppBilling : IDisposable
    {
        Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);
    }
}

namespace Plugin.InAppBilling
{
    public class CrossInAppBilling
    {
        private static Lazy<IInAppBilling> implementation = new Lazy<IInAppBilling>(() => new InAppBillingImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static IInAppBilling Current { get { return implementation.Value; } }

        public static void Dispose()
        {
            if (implementation != null && implementation.IsValueCreated)
            {
                implementation.Value.Dispose();
                implementation = new Lazy<IInAppBilling>(() => new InAppBillingImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
            }
        }
    }

    // The Google Play store of the device: it knows no products and holds no purchases, and a purchase
    // flow comes back without a purchase (null). It signs purchase data with its own RSA key, the way
    // Play signs with the app's license key pair; only a test may call MarkOwned.
    public class InAppBillingImplementation : IInAppBilling
    {
        private readonly RSA storeKey = RSA.Create(2048);
        private readonly List<KeyValuePair<string, string>> ownedPurchases = new List<KeyValuePair<string, string>>();
        private bool connected;

        public InAppBillingImplementation() { }

        /// <summary>
        /// Empty here. The plugin's finishes the pending purchase from the activity result.
        /// </summary>
        public static void HandleActivityResult(int requestCode, Result resultCode, Intent data) { }

        // For tests only: records productId as bought by this device's account.
        public void MarkOwned(string productId)
        {
            string data = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", "GPA." + Guid.NewGuid().ToString("N") },
                { "packageName", Application.Context != null ? Application.Context.PackageName : "" },
                { "productId", productId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", Guid.NewGuid().ToString("N") }
            });
            string signature = Convert.ToBase64String(storeKey.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            lock (ownedPurchases) ownedPurchases.Add(new KeyValuePair<string, string>(data, signature));
        }

        /// <summary>
        /// This always reports success without reaching any store. The plugin binds to the Play
        /// billing service and returns false when that fails.
        /// </summary>
        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase)
        {
            connected = true;
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            connected = false;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            EnsureConnected();
            // Always empty here. The plugin returns the store's details for the ids asked.
            return Task.FromResult<IEnumerable<InAppBillingProduct>>(new List<InAppBillingProduct>());
        }

        public async Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            EnsureConnected();
            List<KeyValuePair<string, string>> owned;
            lock (ownedPurchases) owned = ownedPurchases.ToList();
            List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();
            if (itemType != ItemType.InAppPurchase) return purchases;
            foreach (KeyValuePair<string, string> item in owned)
            {
                if (verifyPurchase == null || await verifyPurchase.VerifyPurchase(item.Key, item.Value))
                {
                    purchases.Add(ToPurchase(item.Key));
                }
            }
            return purchases;
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            EnsureConnected();
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        public void Dispose()
        {
            connected = false;
        }

        private void EnsureConnected()
        {
            if (!connected) throw new InAppBillingPurchaseException(PurchaseError.BillingUnavailable, "You are not connected to the Google Play App store.");
        }

        private static InAppBillingPurchase ToPurchase(string data)
        {
            using (JsonDocument doc = JsonDocument.Parse(data))
            {
                JsonElement root = doc.RootElement;
                return new InAppBillingPurchase
                {
                    ProductId = root.GetProperty("productId").GetString()
                };
            }
        }

        // Same checks as the plugin's: SHA1withRSA over the signed data with the app's base64 X.509 public key.
        public static class InAppBillingSecurity
        {
            public static bool VerifyPurchase(string publicKey, string signedData, string signature)
            {
                if (signedData == null)
                {
                    Console.WriteLine("Security. data is null");
                    return false;
                }

                if (!string.IsNullOrEmpty(signature))
                {
                    RSA key = GeneratePublicKey(publicKey);
                    bool verified = Verify(key, signedData, signature);
                    if (!verified)
                    {
                        Console.WriteLine("Security. Signature does not match data.");
                        return false;
                    }
                }

                return true;
            }

            public static RSA GeneratePublicKey(string encodedPublicKey)
            {
                byte[] decodedKey = DecodeBase64(encodedPublicKey);
                RSA key = RSA.Create();
                try
                {
                    key.ImportSubjectPublicKeyInfo(decodedKey, out int _);
                }
                catch (CryptographicException)
                {
                    key.Dispose();
                    throw new Java.Lang.IllegalArgumentException("Key is not a public key");
                }
                return key;
            }

            public static bool Verify(RSA publicKey, string signedData, string signature)
            {
                try
                {
                    byte[] sig = DecodeBase64(signature);
                    return publicKey.VerifyData(Encoding.UTF8.GetBytes(signedData), sig, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
                catch (Java.Lang.IllegalArgumentException)
                {
                    Console.WriteLine("Security. Base64 decoding failed.");
                    return false;
                }
                catch (CryptographicException)
                {
                    Console.WriteLine("Security. Signature exception.");
                    return false;
                }
            }

            // android.util.Base64.decode(s, DEFAULT): characters outside the alphabet are skipped,
            // anything that does not end on a whole byte is "bad base-64".
            private static byte[] DecodeBase64(string s)
            {
                StringBuilder kept = new StringBuilder();
                foreach (char c in s ?? "")
                {
                    if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=') kept.Append(c);
                }
                string text = kept.ToString().TrimEnd('=');
                if (text.Length % 4 == 1) throw new Java.Lang.IllegalArgumentException("bad base-64");
                text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
                try
                {
                    return Convert.FromBase64String(text);
                }
                catch (FormatException)
                {
                    throw new Java.Lang.IllegalArgumentException("bad base-64");
                }
            }
        }
    }
}
