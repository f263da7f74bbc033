/*
 * Loads the embedded resource whose name ends in "lib.js", runs it in a new Jint engine on each
 * call, and invokes its "run" function with the two integers.
 */
using System;
using System.Linq;
using System.Reflection;
using Jint;
using System.IO;

namespace Limit
{
    public static class JsLib
    {
        public static int Run(int a, int b)
        {
            Assembly asm = typeof(JsLib).Assembly;
            string resourceName = asm.GetManifestResourceNames()
                .FirstOrDefault(x => x.EndsWith("lib.js", StringComparison.OrdinalIgnoreCase));

            using (var stream = asm.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                String text = reader.ReadToEnd();

                var engine = new Engine();
                // Run javascript and get "run" declared function
                var run = engine.Execute(text).GetValue("run");

                // The JavaScript number is cast to int, which drops the fraction, so 2.9 becomes
                // 2.
                int result = (int)run.Invoke(a, b).AsNumber();

                return result;
            }
        }
    }
}
