/*
 * Lists the outcomes of decoding a license, including no license present.
 */
namespace Vulcan.License
{
    public enum VulcanLicenseDecodeResultEnum
    {
        OK,
        EXPIRED,
        INVALID,
        NONE
    }
}
