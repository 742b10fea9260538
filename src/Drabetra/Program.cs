using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace Drabetra
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new Form1(args.Length > 0 ? args[0] : SerialPort.GetPortNames().FirstOrDefault()));
        }
    }
}
