using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Vulcan.Config;
using Vulcan.Objects.Pedagogy;
using Vulcan.Utils;

namespace Vulcan.License
{
    [Serializable]
    public class DecodedLicense
    {
        public string serializedLicense;

        public string signature;

        public string publicKey;

        public string modulus;

        public string exponent;

        public string xmlPublicKey;
    }

    [Serializable]
    public class LicenseModule
    {
        public string id;

        public string tag;

        public string name;
    }

    [Serializable]
    public class Product
    {
        public string id;

        public string name;

        public string tag;

        public string description;

        public string licenseCount;

        public List<ProductVersion> versions;

        public List<ProductModule> modules;

        public List<ProductDomain> domains;

        public string defaultVerionsTag;

        public long created;
    }

    [Serializable]
    public class ProductDomain
    {
        public string id;

        public string tag;

        public string name;
    }

    [Serializable]
    public class ProductModule
    {
        public string id;

        public string name;

        public string tag;

        public string description;

        public List<ProductDomain> domains;
    }

    [Serializable]
    public class ProductVersion
    {
        public string id;

        public string tag;

        public string changelog;

        public string description;

        public string fileId;

        public bool isActive;
    }

    [Serializable]
    public class VulcanLicense
    {
        public string id;

        public Product product;

        public string serialNumber;

        public string activationKey;

        public string hwKey;

        public string status;

        public string remainingActivations;

        public string organizationId;

        public long created;

        public long updated;

        public long activated;

        public long expire;

        public string comment;

        public string host;

        public long maxAccount;

        public string licenseeName;

        public string mode;

        public long duration;

        public List<LicenseModule> modules;

        public string key;
    }

    public class VulcanLicenseManager
    {
        private VulcanLicenseDecodeResultEnum mDecodeResult;

        private VulcanLicense mLicense;

        private List<string> mRights;

        private DateTime mExpirationDate;

        public VulcanLicenseManager()
        {
            this.mDecodeResult = VulcanLicenseDecodeResultEnum.NONE;
            string filePath = Constants.ApplicationDataPath + "/" + VulcanConfig.LicenseFilePath;
            Logger.LogInfo("VulcanLicenseManager : Reading license file " + filePath);
            if (filePath != string.Empty)
            {
                try
                {
                    string rawLicense = Utilities.ReadFileContent(filePath);
                    try
                    {
                        this.mDecodeResult = this.decode(rawLicense);
                    }
                    catch (Exception e2)
                    {
                        Logger.LogError("VulcanLicenseManager : Could not decode license file (" + e2 + ")");
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError("VulcanLicenseManager : Could not read license file (" + e + ")");
                }
            }
            Logger.LogInfo("License validity -> " + this.mDecodeResult.ToString());
        }

        private VulcanLicenseDecodeResultEnum decode(string pLicense)
        {
            VulcanLicenseDecodeResultEnum decodeResult;
            string decodedLicenseStr = Utilities.DecodeBase64(pLicense);
            DecodedLicense decodedLicense = JsonConvert.DeserializeObject<DecodedLicense>(decodedLicenseStr);
            if (decodedLicense == null)
            {
                Logger.LogError("Could not parse the license file");
                decodeResult = VulcanLicenseDecodeResultEnum.INVALID;
            }
            else
            {
                string serializedLicense = decodedLicense.serializedLicense;
                if (!this.checkLicenseSignature(decodedLicense))
                {
                    Logger.LogError("Invalid license - Current license content does not match is signature");
                    decodeResult = VulcanLicenseDecodeResultEnum.INVALID;
                }
                else
                {
                    Logger.LogInfo("License signature verified");
                    VulcanLicense license = JsonConvert.DeserializeObject<VulcanLicense>(serializedLicense);
                    if (license == null)
                    {
                        Logger.LogError("Could not parse the license file");
                        decodeResult = VulcanLicenseDecodeResultEnum.INVALID;
                    }
                    else
                    {
                        decodeResult = this.checkLicenseContent(license);
                    }
                }
            }
            return decodeResult;
        }

        private VulcanLicenseDecodeResultEnum checkLicenseContent(VulcanLicense pLicense)
        {
            VulcanLicenseDecodeResultEnum result;
            try
            {
                Logger.LogInfo("HardwareKey -> " + pLicense.hwKey);
                string hwKey = FingerPrint.Get();
                if (pLicense.hwKey != hwKey || hwKey.Length == 0)
                {
                    Logger.LogError("Expected " + pLicense.hwKey + " and read " + hwKey + " instead");
                    result = VulcanLicenseDecodeResultEnum.INVALID;
                }
                else
                {
                    this.mExpirationDate = Utilities.GetDateTimeFromTimestamp(Convert.ToInt32(Convert.ToInt64(pLicense.expire) / 1000));
                    if (this.mExpirationDate < DateTime.Now)
                    {
                        Logger.LogError("License has expired");
                        result = VulcanLicenseDecodeResultEnum.EXPIRED;
                    }
                    else
                    {
                        List<LicenseModule> modules = pLicense.modules;
                        if (modules != null)
                        {
                            List<string> rights = new List<string>();
                            foreach (LicenseModule module in modules)
                            {
                                rights.Add(module.tag);
                                Logger.LogInfo("Available module -> " + module.tag);
                            }
                            this.mRights = rights;
                        }
                        Logger.LogInfo("License holder -> " + pLicense.licenseeName);
                        Logger.LogInfo("Serial number -> " + pLicense.serialNumber);
                        Logger.LogInfo("Activation key -> " + (string.IsNullOrEmpty(pLicense.activationKey) ? string.Empty : "****"));
                        Logger.LogInfo("Organization id -> " + pLicense.organizationId);
                        Logger.LogInfo("Host -> " + pLicense.host);
                        Logger.LogInfo("Max Account -> " + pLicense.maxAccount.ToString());
                        Logger.LogInfo("Expiration date -> " + this.mExpirationDate.ToString());
                        this.mLicense = pLicense;
                        result = VulcanLicenseDecodeResultEnum.OK;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("License content check failed : " + ex);
                result = VulcanLicenseDecodeResultEnum.INVALID;
            }
            return result;
        }

        private bool checkLicenseSignature(DecodedLicense pDecodedLicense)
        {
            string signedData = pDecodedLicense.serializedLicense;
            string signature = pDecodedLicense.signature;
            string xmlPublicKey = pDecodedLicense.xmlPublicKey;
            return VerifyData(xmlPublicKey, signedData, signature);
        }

        public static bool VerifyData(string pXmlPublicKey, string pSignedData, string pSignature)
        {
            byte[] signedBytes = Encoding.UTF8.GetBytes(pSignedData);
            byte[] signatureBytes = Convert.FromBase64String(pSignature);
            RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider(2048);
            rsaCryptoServiceProvider.FromXmlString(pXmlPublicKey);
            return rsaCryptoServiceProvider.VerifyData(signedBytes, HashAlgorithm.Create("SHA256"), signatureBytes);
        }

        public VulcanLicense getLicense()
        {
            return this.mLicense;
        }

        public bool isLicenseValid()
        {
            return this.mDecodeResult == VulcanLicenseDecodeResultEnum.OK;
        }

        public bool isExpired()
        {
            return this.mExpirationDate < DateTime.Now;
        }

        public bool hasRight(Domain pDomain)
        {
            string domainTag = pDomain.tag;
            return this.hasRight(domainTag) || this.hasRightStartingWith(domainTag);
        }

        public bool hasRight(Exercise pExercise)
        {
            if (this.hasRight(pExercise.moduleName.tag) || this.hasRight(pExercise.domain.tag))
            {
                return true;
            }
            string expiringExerciseTag = pExercise.tag;
            if (!this.hasRight(expiringExerciseTag))
            {
                Logger.LogError("The asked right for exercise '" + pExercise.name + "' is expired or invalid");
                return false;
            }
            return true;
        }

        private bool hasRight(string pRight)
        {
            if (!this.isExpired())
            {
                if (!string.IsNullOrEmpty(pRight))
                {
                    foreach (string right in this.mRights)
                    {
                        if (right.Equals(pRight))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool hasRightStartingWith(string pString)
        {
            if (!this.isExpired())
            {
                if (!string.IsNullOrEmpty(pString))
                {
                    foreach (string right in this.mRights)
                    {
                        if (right.StartsWith(pString))
                        {
                            return true;
                        }
                    }
                }
            }
            Logger.LogError("The asked right pattern '" + pString + "' is expired or invalid");
            return false;
        }
    }
}
