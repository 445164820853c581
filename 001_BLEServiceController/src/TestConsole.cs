/*
 * Console entry point together with a ServiceFactory subclass that opens all services with a fresh
 * output when constructed and closes them in its finalizer. Main does not create the factory; it
 * prints the byte length, hex and decoded text of a two-character string under ASCII, UTF-8 and
 * UTF-16 encodings.
 */
using System;
using System.Text;

namespace BLEServiceController
{
    public class TestConsole : ServiceFactory
    {
        public TestConsole() : base(new())
        {
            Open();
        }
        /// <summary>
        /// Close runs only when the garbage collector finalizes the instance, at no fixed time.
        /// </summary>
        ~TestConsole()
        {
            Close();
        }



        static void Main(string[] args)
        {
            string src = "我A";


            // ASCII turns the non-ASCII character into '?', so the round trip loses it, whereas
            // UTF-8 and UTF-16 keep both characters.
            byte[] ascii_encoded_bytes = Encoding.ASCII.GetBytes(src);
            byte[] utf8_encoded_bytes = Encoding.UTF8.GetBytes(src);
            byte[] uni_encoded_bytes = Encoding.Unicode.GetBytes(src);


            Console.WriteLine($"mbasc2 长度: {ascii_encoded_bytes.Length}, {BitConverter.ToString(ascii_encoded_bytes)}, {Encoding.ASCII.GetString(ascii_encoded_bytes)}");
            Console.WriteLine($"mbutf8 长度: {utf8_encoded_bytes.Length}, {BitConverter.ToString(utf8_encoded_bytes)}, {Encoding.UTF8.GetString(utf8_encoded_bytes)}");
            Console.WriteLine($"mbuni 长度: {uni_encoded_bytes.Length}, {BitConverter.ToString(uni_encoded_bytes)}, {Encoding.Unicode.GetString(uni_encoded_bytes)}");

        }
    }


}
