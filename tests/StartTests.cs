/*
 * Runs Program.Main with the console sent to a StringWriter. It checks that the output holds each
 * device's header and first outline lines, and no $, which is the form GetString gives for an id
 * it lacks.
 */
using System;
using System.IO;
using Xunit;

// the native stand-in keeps one state per process: no two tests at once
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void PrintsTheThreeDevicesOfTheSample()
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            GLview.Program.Main(new string[0]);
        }
        finally
        {
            // Restoring the console in finally keeps a throwing Main from leaving later tests
            // writing into the StringWriter.
            Console.SetOut(console);
        }

        string text = output.ToString();
        Assert.Contains("NVIDIA GeForce RTX 3060/PCIe/SSE2 (Forward Context 4.6)\n", text);
        Assert.Contains("• Renderer: NVIDIA GeForce RTX 3060/PCIe/SSE2\n", text);
        Assert.Contains("\nNVIDIA GeForce RTX 3060\n• VK_LAYER_KHRONOS_validation (1.3.280)\n", text);
        Assert.Contains("\nNVIDIA GeForce RTX 3060\n• NVIDIA GeForce RTX 3060\n  • Vendor ID: 4318\n", text);
        Assert.DoesNotContain("$", text);
    }
}
