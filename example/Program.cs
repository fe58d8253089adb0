using System;
using System.Threading;
using BraveVel;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Shows the wait dialog while sleeping for the milliseconds given as the first argument.
        /// </summary>
        public static void Main(string[] args)
        {
            int milliseconds = int.Parse(args[0]);
            new WaitForm(delegate { Thread.Sleep(milliseconds); }).Run();
            Console.WriteLine("Work done after " + milliseconds + " ms.");
        }
    }
}
