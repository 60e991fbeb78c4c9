namespace SCANCTRLLib.Example
{
    using System;
    using SCANCTRLLib.Stubs;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Example FILE [FILE ...]  (scans one page to each FILE)");
                return 1;
            }

            // A Windows program creates ScanCtrlClass here; this machine has no COM, so the
            // stand-in for the control takes its place.
            ScanCtrlStandIn control = new ScanCtrlStandIn("Document camera");
            _DScanCtrl scanner = control;
            ((_DScanCtrlEvents_Event) scanner).ScanFinished += filename => Console.WriteLine("ScanFinished: " + filename);

            scanner.OpenDevice();
            for (short i = 0; i < scanner.GetDeviceCount(); i++)
            {
                Console.WriteLine("device " + i + ": " + scanner.GetDevName(i));
            }
            short largest = 0;
            for (short i = 0; i < scanner.GetResolutionCount(); i++)
            {
                Console.WriteLine("resolution " + i + ": " + scanner.GetResolutionWidth(i) + "x" + scanner.GetResolutionHeight(i));
                if (scanner.GetResolutionWidth(i) * scanner.GetResolutionHeight(i) > scanner.GetResolutionWidth(largest) * scanner.GetResolutionHeight(largest))
                {
                    largest = i;
                }
            }
            scanner.SetResolution(largest);
            foreach (string filename in args)
            {
                scanner.Scan(filename);
            }
            scanner.CloseDevice();
            // Disposing lets the event provider unadvise the ScanFinished sink.
            control.Dispose();
            return 0;
        }
    }
}
