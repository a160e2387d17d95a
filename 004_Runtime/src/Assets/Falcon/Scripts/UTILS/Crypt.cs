/*
 * XORs each input character with the key character at index i modulo the key length, so a second
 * call with the same key gives back the input. An empty key throws on the modulo by zero.
 */
using System.Text;

namespace Torbebex.Falcon.RUNTIME
{
    public class Crypt
    {
       

        static public string XorIt(string key, string input)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < input.Length; i++)
                sb.Append((char)(input[i] ^ key[i % key.Length]));
            return sb.ToString();
        }
    }
}
