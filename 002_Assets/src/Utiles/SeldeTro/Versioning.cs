/*
 * Exposes the application version as one mutable static string, currently "1.6".
 */
namespace SeldeTro
{
    public class Versioning
    {
        public static string Version = "1.6";
    }
}
