using System.IO.Ports;
using System.Windows.Forms;

namespace ObriZo
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        private void RD_VER()
        {
            byte[] tmpBuff = new byte[2];
            tmpBuff[0] = (byte)0;
            tmpBuff[1] = (byte)0x02;
            MakeSendPacket(tmpBuff, 2);
            TimeoutRD_VER = 10;
        }

        private void ER_FLASH()
        {
            byte[] tmpBuff = new byte[5];
            tmpBuff[0] = (byte)0x03;
            tmpBuff[1] = (byte)0x55;
            tmpBuff[2] = (byte)0;
            tmpBuff[3] = (byte)0;
            tmpBuff[4] = (byte)0;
            MakeSendPacket(tmpBuff, 5);
            TimeoutER_FLASH = 35;
        }

        private void RD_FLASH(uint PICAddress)
        {
            byte[] tmpBuff = new byte[5];
            tmpBuff[0] = (byte)0x01;
            tmpBuff[1] = (byte)0x40;
            // The 24-bit address goes out low byte first. For example, 0x012345 is sent as 0x45,
            // 0x23, 0x01.
            tmpBuff[2] = (byte)(PICAddress & 0xFF);
            tmpBuff[3] = (byte)((PICAddress & 0xFF00) / 0x100);
            tmpBuff[4] = (byte)((PICAddress & 0xFF0000) / 0x10000);
            MakeSendPacket(tmpBuff, 5);
            TimeoutRD_FLASH = 10;
        }

        private void WT_FLASH(uint PICAddress)
        {
            byte[] tmpBuff = new byte[261];
            tmpBuff[0] = (byte)0x02;
            tmpBuff[1] = (byte)0x01;
            tmpBuff[2] = (byte)(PICAddress & 0xFF);
            tmpBuff[3] = (byte)((PICAddress & 0xFF00) / 0x100);
            tmpBuff[4] = (byte)((PICAddress & 0xFF0000) / 0x10000);
            // Copies page CurPtr from brarr, 256 bytes starting at CurPtr*256.
            for (int i = 0; i < 256; i++)
                tmpBuff[5 + i] = brarr[(CurPtr * 256) + i];
            MakeSendPacket(tmpBuff, 261);
            TimeoutWT_FLASH = 10;
        }

        private void MakeSendPacket(byte[] buffer, ushort Lenght)
        {
            byte[] sendBuff = new byte[522];

            ushort j = 2;
            byte b;
            byte sum = 0;


            sendBuff[0] = 0x55;
            sendBuff[1] = 0x55;

            for (int i = 0; i < Lenght; i++)
            {
                b = buffer[i];
                sum = (byte)(sum + b);

                // 0x55 marks the frame start, 0x04 the end and 0x05 the escape. Any data byte
                // equal to one of these gets a 0x05 prefix so the receiver doesn't take it as
                // framing.
                if (b == 0x55 || b == 0x04 || b == 0x05)
                {
                    sendBuff[j] = 0x05;
                    j++;
                }
                sendBuff[j] = b;
                j++;
            }
            // Two's complement of the unescaped byte sum, so payload plus checksum totals zero mod
            // 256. Example: bytes 0x00, 0x02 give a checksum of 0xFE.
            sum = (byte)(~sum + 1);

            // The checksum can also collide with a framing byte, so it is escaped the same way.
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
                sp.Write(sendBuff, 0, j);
            }
            catch
            {
            }
        }

        public bool CompareArr()
        {
            // Checks the first 0x30000 bytes and returns false at the first mismatch.
            for (int i = 0; i < 0x30000; i++)
            {
                if (Verifyarr[i] != brarr[i])
                    return false;
            }
            return true;
        }
    }
}
