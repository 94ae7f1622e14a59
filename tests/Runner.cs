/*
 * Finds the fixtures by attribute, makes one instance per fixture and calls its methods by
 * reflection in NUnit's order: OneTimeSetUp once, then SetUp, the test and TearDown for each test,
 * then OneTimeTearDown. Main turns any failed test into exit code 1.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using NUnit.Framework;

namespace UzTranslit.Tests
{
    // Runs every [TestFixture] of this assembly and prints "N passed, N failed, N skipped" last.
    static class Runner
    {
        static int Main()
        {
            // UTF-8 without a byte order mark, so Cyrillic names and messages print readably.
            Console.OutputEncoding = new UTF8Encoding(false);
            return Run(Assembly.GetExecutingAssembly()).Failed > 0 ? 1 : 0;
        }

        static TestResult Run(Assembly assembly)
        {
            var clock = Stopwatch.StartNew();
            int passed = 0, failed = 0, skipped = 0;
            foreach (Type type in assembly.GetTypes().Where(t => t.IsDefined(typeof(TestFixtureAttribute), false)))
            {
                object fixture = Activator.CreateInstance(type);
                // GetMethods lists public methods only, so a non-public test or setup method is
                // never run.
                MethodInfo[] methods = type.GetMethods();
                Func<Type, MethodInfo[]> marked = a => methods.Where(m => m.IsDefined(a, false)).ToArray();
                Action<MethodInfo[]> all = ms => { foreach (MethodInfo m in ms) m.Invoke(fixture, null); };
                // An exception here or in OneTimeTearDown is not caught and ends the whole run.
                all(marked(typeof(OneTimeSetUpAttribute)));
                foreach (MethodInfo test in marked(typeof(TestAttribute)))
                {
                    string name = type.Name + "." + test.Name;
                    try
                    {
                        // SetUp runs before every test on the shared instance, resetting the
                        // fields the previous test left behind. TearDown runs even when the test
                        // throws.
                        try { all(marked(typeof(SetUpAttribute))); test.Invoke(fixture, null); }
                        finally { all(marked(typeof(TearDownAttribute))); }
                        passed++;
                    }
                    catch (TargetInvocationException e) when (e.InnerException is IgnoreException)
                    {
                        // Assert.Ignore throws IgnoreException, which Invoke wraps like any other
                        // exception, so the filter on InnerException sorts it out as a skip.
                        skipped++;
                        Console.WriteLine("SKIPPED " + name + ": " + e.InnerException.Message);
                    }
                    catch (TargetInvocationException e)
                    {
                        failed++;
                        // A throw from SetUp or TearDown is counted as a failure of the test it
                        // surrounds.
                        Console.WriteLine("FAILED " + name + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                    }
                }
                all(marked(typeof(OneTimeTearDownAttribute)));
            }
            Console.WriteLine(passed + " passed, " + failed + " failed, " + skipped + " skipped");
            return new TestResult(failed, skipped, clock.Elapsed.TotalSeconds);
        }
    }
}
