using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Backend;
using BranchXamarinSDK;
using EvriTo;
using EvriTo.ViewModels;
using EvriTo.Views;
using Host;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;

// The app keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Launches the app on the host's phone, each time as on a new phone: the app's statics and
    /// the device stand-ins start again, with a new properties file.
    /// </summary>
    static class TestPhone
    {
        public static StringWriter Output { get; private set; }

        public static TELMELINAppViewModel ViewModel => App.telmelinAppViewModel;

        /// <summary>
        /// The stand-in for the company's services of the last launch that asked for them.
        /// </summary>
        public static CompanyServices Services { get; private set; }

        public static void Launch(string link = null, string dataFile = null, bool services = false)
        {
            Reset(typeof(App), typeof(InitDataPage), typeof(CrossSettings), typeof(CrossConnectivity), typeof(CrossPermissions), typeof(Branch));
            Services?.Stop().Wait();
            Services = services ? Phone.StartServices() : null;
            Output = new StringWriter();
            Phone.Out = TextWriter.Synchronized(Output);
            Phone.Init(dataFile ?? NewDataFile());
            Phone.Launch(link);
        }

        /// <summary>
        /// A properties file of its own, as a new phone has.
        /// </summary>
        public static string NewDataFile()
        {
            return Path.Combine(Path.GetTempPath(), "evrito-" + Guid.NewGuid() + ".json");
        }

        /// <summary>
        /// Launches the app with no link and waits for the sign-in page.
        /// </summary>
        public static SignInSignUpPage LaunchToSignIn(bool services = false)
        {
            Launch(services: services);
            return WaitForPage<SignInSignUpPage>();
        }

        /// <summary>
        /// How many times the phone has printed the text.
        /// </summary>
        public static int Count(string text)
        {
            return Output.ToString().Split(text).Length - 1;
        }

        public static T WaitForPage<T>() where T : Page
        {
            Assert.True(Phone.WaitFor(() => Phone.ShownPages.OfType<T>().Any()), "not shown: " + typeof(T).Name + "\n" + Phone.Get(Phone.Screen));
            return Phone.Get(() => Phone.ShownPages.OfType<T>().First());
        }

        public static void Until(Func<bool> condition)
        {
            Assert.True(Phone.WaitFor(condition), "timed out; screen:\n" + Phone.Get(Phone.Screen));
        }

        public static void Command(string line)
        {
            Phone.Run(() => Phone.Command(line));
        }

        public static void Run(Action action)
        {
            Phone.Run(action);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        static void Reset(params Type[] types)
        {
            foreach (var field in types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (!field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
        }
    }
}
