using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObriZo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ObriZoTests
{
    // Frames an answer the way the bootloader does: 0x55 0x55, 0x05 before 0x55/0x04/0x05, a
    // checksum that makes the sum zero, 0x04.
    static byte[] Frame(params byte[] data)
    {
        var f = new List<byte> { 0x55, 0x55 };
        foreach (byte b in data.Concat(new[] { (byte)-data.Sum(x => x) }))
        {
            if (b == 0x55 || b == 0x04 || b == 0x05)
                f.Add(0x05);
            f.Add(b);
        }
        f.Add(0x04);
        return f.ToArray();
    }

    static void Feed(Form1 f, byte[] bytes)
    {
        foreach (byte b in bytes)
            f.RX_Byte(b);
    }

    // Presses Start and answers the version and the erase.
    static Form1 Erased()
    {
        var f = new Form1("/nonexistent");
        f.buttonStart_Click(null, null);
        Feed(f, Frame(0x00, 0x02, 1, 2));
        Feed(f, Frame(0x03));
        return f;
    }

    [Fact]
    public void ReadsAndShowsTheVersionThenErases()
    {
        var f = new Form1("/nonexistent");
        Assert.StartsWith("/nonexistent: ", f.labelStatus.Text);
        f.buttonStart_Click(null, null);
        Assert.Equal(10, f.TimeoutRD_VER);
        Feed(f, Frame(0x00, 0x02, 1, 2));
        Assert.Equal("Bootloader version 1.2", f.labelStatus.Text);
        Assert.Equal(0, f.TimeoutRD_VER);
        Assert.Equal(35, f.TimeoutER_FLASH);
    }

    [Fact]
    public void EraseAnswerStartsWritingPageZero()
    {
        var f = Erased();
        Assert.Equal(0, f.TimeoutER_FLASH);
        Assert.Equal(0, f.CurPtr);
        Assert.Equal(10, f.TimeoutWT_FLASH);
    }

    [Fact]
    public void WritesEveryPageThenReadsFromZero()
    {
        var f = Erased();
        for (int page = 1; page <= 0x300; page++)
        {
            Feed(f, Frame(0x02));
            Assert.Equal(page, f.CurPtr);
        }
        Assert.Equal(0, f.TimeoutWT_FLASH);
        Assert.Equal(10, f.TimeoutRD_FLASH);
    }

    [Theory]
    [InlineData(false, "Verified: the PIC holds the image")]
    [InlineData(true, "The PIC differs from the image")]
    public void ReadsBackAndCompares(bool differs, string expected)
    {
        // A short file: the rest of the image is 0xFF. Random bytes exercise the escapes.
        string file = Path.GetTempFileName();
        var data = new byte[0x1000];
        new Random(1).NextBytes(data);
        File.WriteAllBytes(file, data);
        var flash = data.Concat(Enumerable.Repeat((byte)0xFF, 0x30000 - data.Length)).ToArray();
        if (differs)
            flash[0x2FFFF] = 0x7F;
        var f = new Form1("/nonexistent");
        f.OpenImage(file);
        File.Delete(file);
        f.buttonStart_Click(null, null);
        Feed(f, Frame(0x00, 0x02, 1, 2));
        Feed(f, Frame(0x03));
        for (int page = 0; page < 0x300; page++)
            Feed(f, Frame(0x02));
        for (int a = 0; a < 0x30000; a += 64)
            Feed(f, Frame(new byte[] { 0x01, 0x40, (byte)a, (byte)(a >> 8), (byte)(a >> 16) }.Concat(flash.Skip(a).Take(64)).ToArray()));
        Assert.Equal(expected, f.labelStatus.Text);
        Assert.Equal(0xF00, f.progressBar1.Value);
    }

    [Fact]
    public void NoAnswerEndsTheRunWithTheTimeoutMessage()
    {
        var f = new Form1("/nonexistent");
        f.buttonStart_Click(null, null);
        for (int i = 0; i < 9; i++)
            f.timer1_Tick(null, null);
        Assert.NotEqual("The bootloader did not answer", f.labelStatus.Text);
        f.timer1_Tick(null, null);
        Assert.Equal("The bootloader did not answer", f.labelStatus.Text);
        // A late answer does not restart the run.
        Feed(f, Frame(0x00, 0x02, 1, 2));
        Assert.Equal(0, f.TimeoutER_FLASH);
    }

    [Fact]
    public void FramingRules()
    {
        var f = new Form1("/nonexistent");
        f.buttonStart_Click(null, null);
        // A frame whose sum is not zero is dropped.
        var bad = Frame(0x00, 0x02, 1, 2);
        bad[bad.Length - 2]++;
        Feed(f, bad);
        Assert.Equal(10, f.TimeoutRD_VER);
        // Noise before the start, a 0x55 in the data and a checksum of 0x04 are read right.
        Feed(f, new byte[] { 0x04, 0x13 }.Concat(Frame(0x00, 0x02, 0x55, 0xA5)).ToArray());
        Assert.Equal("Bootloader version 85.165", f.labelStatus.Text);
    }
}
