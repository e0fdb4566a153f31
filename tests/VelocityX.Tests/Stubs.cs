using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VelocityX.Tests;

/// <summary>Loads the stand-ins of stubs/ for kernel32 (the VxSmbus driver) and the GPU library.</summary>
static class Stubs
{
    /// <summary>
    /// As a module initializer, this sets the resolver before any test runs; a name that is not
    /// matched returns 0, which leaves that library to the runtime's normal lookup.
    /// </summary>
    [ModuleInitializer]
    internal static void Resolve() =>
        NativeLibrary.SetDllImportResolver(typeof(Stubs).Assembly, (name, _, _) => name switch
        {
            "kernel32.dll" or "libvxsmbus" => NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libvxsmbus.so")),
            "NVpower.dll" or "libnvpower" => NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libnvpower.so")),
            _ => 0,
        });

    [DllImport("libvxsmbus")] public static extern void stub_smbus_reset(int withDriver);
    [DllImport("libvxsmbus")] public static extern void stub_smbus_add_module(int slot, byte address, string name, byte leds);
    [DllImport("libvxsmbus")] public static extern int stub_smbus_register(byte address, ushort register);
    [DllImport("libnvpower")] public static extern void stub_nvpower_reset();
    [DllImport("libnvpower")] public static extern void stub_nvpower_add_gpu(string name);
}
