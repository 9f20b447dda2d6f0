/*
 * Installer entry point: builds an UpdateEulaManager for the environment in args[0] and prints its
 * GetIsAgentRegistered result. It records a decline only when the second argument is "decline".
 */
using System;

namespace Agent.LocalDalAccess.Example
{
    /// <summary>
    /// The installer's part: usage "ENVIRONMENT [decline]"
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var manager = new UpdateEulaManager(args[0]);
            Console.WriteLine($"GetIsAgentRegistered: {manager.GetIsAgentRegistered()}");

            if (args.Length > 1 && args[1] == "decline")
                Console.WriteLine($"UpdateEulaDeclined: {manager.UpdateEulaDeclined()}");
        }
    }
}
