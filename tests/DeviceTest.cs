using System;
using System.IO;
using System.Linq;
using Android.Device;
using Xunit;

namespace Tides.Tests
{
    /// <summary>
    /// A screen test: a new device on its own data folder, driven with the start's commands. Dispose fails the
    /// test when the app threw anything it did not catch.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        protected readonly string Data = Path.Combine(Path.GetTempPath(), "tides-device-" + Guid.NewGuid().ToString("N"));
        protected readonly DeviceHost Device;

        protected DeviceTest()
        {
            Directory.CreateDirectory(Data);
            Device = new DeviceHost(Data, typeof(Tides.Droid.AboutTabActivity).Assembly);
        }

        /// <summary>Runs the commands in order and returns what the last one printed.</summary>
        protected string Run(params string[] commands)
        {
            // Not Select(...).LastOrDefault(): over an array LINQ would run only the last command.
            string last = null;
            foreach (string command in commands)
                last = Device.Run(command);
            return last;
        }

        /// <summary>A first start that accepts the terms, leaving the Tides tab on top.</summary>
        protected void Accept()
        {
            Device.Launch();
            Run("tap btnAccept");
        }

        public virtual void Dispose()
        {
            Assert.Empty(Device.Errors);
        }
    }
}
