// Stand-in for the phone's screen and finger: prints the screen, reads typed commands from stdin.
using System;

namespace MagnuM.Host
{
    public static class Program
    {
        private static readonly object Console_ = new object();

        public static void Main()
        {
            Phone phone = Phone.Start();
            phone.Changed += Print;
            Print(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    phone.Do(line);
                }
                catch (Exception e)
                {
                    Print("error: " + e.Message);
                }
                // A real screen redraws itself; here the screen prints only after each command and
                // on Changed.
                Print(phone.Screen());
            }
            phone.Dispose();
        }

        private static void Print(string text)
        {
            lock (Console_)
            {
                Console.WriteLine(text + "\n----");
            }
        }
    }
}
