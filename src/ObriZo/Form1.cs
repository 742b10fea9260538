/*
 * Programs a 0x30000-byte image into a PIC bootloader over a serial port, then reads it back and
 * compares. Start asks for the version. After that, each expected answer handled in RX_Packet
 * sends the next command: erase, then 0x300 writes of 256 bytes, then 64-byte reads into
 * Verifyarr. timer2 polls the port and feeds bytes to RX_Byte, which rebuilds frames. timer1
 * counts down the timeout of the command in flight. Every outgoing frame is built by
 * MakeSendPacket.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace ObriZo
{
    public partial class Form1 : Form
    {
        // Tick counters of timer1 (100 ms); the command sets its own, its answer clears it.
        internal int TimeoutRD_VER, TimeoutER_FLASH, TimeoutRD_FLASH, TimeoutWT_FLASH;
        /// <summary>
        /// Image to program; any byte not taken from a file stays 0xFF.
        /// </summary>
        internal byte[] brarr = new byte[0x30000];
        /// <summary>
        /// Filled from read answers at the address each one reports.
        /// </summary>
        internal byte[] Verifyarr = new byte[0x30000];
        /// <summary>
        /// Index of the 256-byte block being written (0 to 0x2FF); it is also the write-phase
        /// progress value.
        /// </summary>
        internal int CurPtr;
        byte[] RecBuff = new byte[300];
        int RecPtr;
        bool FL_Esc;

        public Form1(string PortName)
        {
            InitializeComponent();
            // Without an opened file, a run writes all-0xFF blocks.
            for (int i = 0; i < 0x30000; i++)
                brarr[i] = 0xFF;
            try
            {
                sp.PortName = PortName;
                // If opening fails, only the label reports it; later writes fail silently in
                // MakeSendPacket.
                sp.Open();
            }
            catch (Exception ex)
            {
                labelStatus.Text = PortName + ": " + ex.Message;
            }
        }

        internal void buttonOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                    OpenImage(dlg.FileName);
            }
        }

        internal void OpenImage(string FileName)
        {
            byte[] file = File.ReadAllBytes(FileName);
            // Shorter files are padded with 0xFF, and bytes past 0x30000 are ignored.
            for (int i = 0; i < 0x30000; i++)
                brarr[i] = i < file.Length ? file[i] : (byte)0xFF;
            labelStatus.Text = FileName;
        }

        internal void buttonStart_Click(object sender, EventArgs e)
        {
            progressBar1.Value = 0;
            RD_VER();
        }

        internal void timer1_Tick(object sender, EventArgs e)
        {
            // The || stops at the first counter that reaches zero, so any later counters skip that
            // tick. Nothing is resent after the message; the run simply stops.
            if ((TimeoutRD_VER > 0 && --TimeoutRD_VER == 0) || (TimeoutER_FLASH > 0 && --TimeoutER_FLASH == 0)
                || (TimeoutRD_FLASH > 0 && --TimeoutRD_FLASH == 0) || (TimeoutWT_FLASH > 0 && --TimeoutWT_FLASH == 0))
                labelStatus.Text = "The bootloader did not answer";
        }

        // Mono never raises DataReceived, so the port is polled.
        private void timer2_Tick(object sender, EventArgs e)
        {
            if (!sp.IsOpen || sp.BytesToRead == 0)
                return;
            // Only the n bytes actually read are passed on.
            byte[] buf = new byte[sp.BytesToRead];
            int n = sp.Read(buf, 0, buf.Length);
            for (int i = 0; i < n; i++)
                RX_Byte(buf[i]);
        }

        // Undoes MakeSendPacket's framing; a frame whose bytes do not sum to zero is dropped.
        internal void RX_Byte(byte b)
        {
            // The byte after an escape is stored as data, even if it is 0x55, 0x04 or 0x05.
            if (FL_Esc)
                FL_Esc = false;
            else if (b == 0x55)
            {
                // Start byte; the second 0x55 MakeSendPacket sends just resets again.
                RecPtr = 0;
                return;
            }
            else if (b == 0x05)
            {
                FL_Esc = true;
                return;
            }
            else if (b == 0x04)
            {
                // The received checksum is stored too, so a good frame sums to zero. For example,
                // 00 02 plus checksum FE totals 0x100, which is 0 as a byte.
                byte sum = 0;
                for (int i = 0; i < RecPtr; i++)
                    sum += RecBuff[i];
                // At least a command byte and the checksum are required.
                if (RecPtr > 1 && sum == 0)
                    RX_Packet();
                RecPtr = 0;
                return;
            }
            // Bytes beyond 300 are dropped, which normally spoils the checksum.
            if (RecPtr < RecBuff.Length)
                RecBuff[RecPtr++] = b;
        }

        // An answer whose timeout is not running comes after the run stopped and is ignored.
        private void RX_Packet()
        {
            switch (RecBuff[0])
            {
                case 0x00:
                    if (TimeoutRD_VER == 0)
                        return;
                    TimeoutRD_VER = 0;
                    // The version bytes sit at offsets 2 and 3.
                    labelStatus.Text = "Bootloader version " + RecBuff[2] + "." + RecBuff[3];
                    ER_FLASH();
                    break;
                case 0x03:
                    if (TimeoutER_FLASH == 0)
                        return;
                    TimeoutER_FLASH = 0;
                    CurPtr = 0;
                    WT_FLASH(0);
                    break;
                case 0x02:
                    if (TimeoutWT_FLASH == 0)
                        return;
                    TimeoutWT_FLASH = 0;
                    progressBar1.Value = ++CurPtr;
                    // Blocks 0 to 0x2FF cover all 0x30000 bytes.
                    if (CurPtr <= 0x2FF)
                        WT_FLASH((uint)CurPtr * 256);
                    else
                        RD_FLASH(0);
                    break;
                case 0x01:
                    if (TimeoutRD_FLASH == 0)
                        return;
                    TimeoutRD_FLASH = 0;
                    // The little-endian address is in bytes 2 to 4, and data starts at 5. For
                    // example, 40 01 00 gives 0x140.
                    int Address = RecBuff[2] + RecBuff[3] * 0x100 + RecBuff[4] * 0x10000;
                    Array.Copy(RecBuff, 5, Verifyarr, Address, 64);
                    // Read progress runs from 0x301 after address 0 to 0xF00 after address
                    // 0x2FFC0.
                    progressBar1.Value = 0x300 + Address / 64 + 1;
                    if (Address + 64 < 0x30000)
                        RD_FLASH((uint)Address + 64);
                    else
                        labelStatus.Text = CompareArr() ? "Verified: the PIC holds the image" : "The PIC differs from the image";
                    break;
            }
        }
        private void RD_VER()
        {
            byte[] tmpBuff = new byte[2];
            tmpBuff[0] = 0;
            tmpBuff[1] = 0x02;
            MakeSendPacket(tmpBuff, 2);
            // 10 timer1 ticks.
            TimeoutRD_VER = 10;
        }

        private void ER_FLASH()
        {
            byte[] tmpBuff = new byte[5];
            tmpBuff[0] = 0x03;
            // 0x55 here is escaped by MakeSendPacket.
            tmpBuff[1] = 0x55;
            tmpBuff[2] = 0;
            tmpBuff[3] = 0;
            tmpBuff[4] = 0;
            MakeSendPacket(tmpBuff, 5);
            // Erase gets a longer wait than the other commands.
            TimeoutER_FLASH = 35;
        }

        private void RD_FLASH(uint PICAddress)
        {
            byte[] tmpBuff = new byte[5];
            tmpBuff[0] = 0x01;
            // 0x40 is 64, the count RX_Packet copies from each read answer.
            tmpBuff[1] = 0x40;
            tmpBuff[2] = (byte)(PICAddress & 0xFF);
            // Three little-endian address bytes; 0x012345 is sent as 45 23 01.
            tmpBuff[3] = (byte)((PICAddress & 0xFF00) / 0x100);
            tmpBuff[4] = (byte)((PICAddress & 0xFF0000) / 0x10000);
            MakeSendPacket(tmpBuff, 5);
            TimeoutRD_FLASH = 10;
        }

        private void WT_FLASH(uint PICAddress)
        {
            byte[] tmpBuff = new byte[261];
            tmpBuff[0] = 0x02;
            tmpBuff[1] = 0x01;
            tmpBuff[2] = (byte)(PICAddress & 0xFF);
            tmpBuff[3] = (byte)((PICAddress & 0xFF00) / 0x100);
            tmpBuff[4] = (byte)((PICAddress & 0xFF0000) / 0x10000);
            for (int i = 0; i < 256; i++)
                tmpBuff[5 + i] = brarr[(CurPtr * 256) + i];
            MakeSendPacket(tmpBuff, 261);
            TimeoutWT_FLASH = 10;
        }

        private void MakeSendPacket(byte[] buffer, ushort Lenght)
        {
            // Start, each byte and the checksum escaped at worst, end.
            byte[] sendBuff = new byte[2 + 2 * Lenght + 2 + 1];

            ushort j = 2;
            byte b;
            byte sum = 0;


            sendBuff[0] = 0x55;
            sendBuff[1] = 0x55;

            for (int i = 0; i < Lenght; i++)
            {
                b = buffer[i];
                sum = (byte)(sum + b);

                // Framing values get a 0x05 prefix. The checksum is taken over the unescaped
                // bytes, matching RX_Byte.
                if (b == 0x55 || b == 0x04 || b == 0x05)
                {
                    sendBuff[j] = 0x05;
                    j++;
                }
                sendBuff[j] = b;
                j++;
            }
            // Two's complement, so payload plus checksum sums to zero.
            sum = (byte)(~sum + 1);

            if (sum == 0x55 || sum == 0x04 || sum == 0x05)
            {
                sendBuff[j] = 0x05;
                j++;
            }
            sendBuff[j] = sum;
            j++;

            sendBuff[j] = 0x04;
            j++;

            try
            {
                // A failed write is swallowed; only the timeout then reports it.
                sp.Write(sendBuff, 0, j);
            }
            catch
            {
            }
        }

        public bool CompareArr()
        {
            // Stops at the first differing byte.
            for (int i = 0; i < 0x30000; i++)
            {
                if (Verifyarr[i] != brarr[i])
                    return false;
            }
            return true;
        }
    }
}
