/*
 * Reports whether a file is treated as signed by a known publisher: true if a fixed marker file
 * exists in the common application data folder, or if the file's certificate subject contains a
 * fixed name; otherwise, including on any exception, it returns false.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace BrabeVio
{
    public static class DigitalSignature
    {
        public static bool Verify(string filePath)
        {
            try
            {
                if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "4030D8A6-7581-4592-9F8E-D96D0A21B4B4")))
                {
                    return true;
                }

                if(!File.Exists(filePath))
                {
                    return false;
                }

                using (var cert = new X509Certificate2(filePath))
                {
                    // The name only has to appear somewhere in the subject, in any letter case.
                    if (cert.Subject.IndexOf("Example Publisher CO.,LTD.", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }
    }
}
