/*
 * Runs the program's entry point with --unicode-renamer, a button name and the sprite names, and
 * captures its output. The console and the engine log go to one writer, and the whole captured
 * text is compared with the expected output, including Main's return code of 0.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityStandIn;
using Xunit;

namespace Tests
{
    public class RenamerTests
    {
        /// <summary>
        /// Each button of the sprite-asset tool, pressed as the start's --unicode-renamer does:
        /// what it logs, then each sprite with its unicode.
        /// </summary>
        [Theory]
        [InlineData("rename", "1f600 1F44D 1f466-1f3fb",
            "Invalid Format: 1f466-1f3fb\n1f600: 1f600\n1F44D: 1f44d\n1f466-1f3fb: 0\n")]
        [InlineData("custom", "CH us XX",
            "F046\nF242\n:flag-xx:\nInvalid Format: XX\nCH: f046\nus: f242\nXX: 0\n")]
        [InlineData("dict", "1F600 1f466-1f3fb zz 263a",
            "{\":grinning:\", \"1f600\"},\n{\":boy_tone1:\", \"1f466-1f3fb\"},\n{\":relaxed:\", \"263a\"},\n\n" +
            "1F600: 0\n1f466-1f3fb: 0\nzz: 0\n263a: 0\n")]
        public void ButtonsRenameSpritesOrPrintTheDictionary(string button, string names, string expected)
        {
            var output = new StringWriter { NewLine = "\n" };
            var console = Console.Out;
            // One writer with \n line ends takes both outputs, so the expected strings keep the
            // order lines were written in and match on every platform.
            Console.SetOut(output);
            Engine.Log = output;
            try
            {
                Assert.Equal(0, Program.Main(new[] { "--unicode-renamer", button }.Concat(names.Split(' ')).ToArray()));
            }
            finally
            {
                // The console is restored even if Main throws, so a failure does not swallow later
                // tests' output.
                Console.SetOut(console);
            }
            Assert.Equal(expected, output.ToString());
        }
    }
}
