using System;
using System.IO;
using GarvoTro;
using Xunit;

namespace Tests
{
    public class LicenseClassTests
    {
        static byte[] LicenseFile(int keyLength, int ivLength, int bytesAfterLengths)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(keyLength);
            writer.Write(ivLength);
            writer.Write(new byte[bytesAfterLengths]);
            writer.Flush();
            return stream.ToArray();
        }

        [Fact]
        public void RefusesEveryFileItCannotRead()
        {
            string folder = Paths.NewTempFolder();
            string file = Path.Combine(folder, "license.dat");
            LicenseClass license = new LicenseClass();

            Assert.False(license.ReadLicenseData(file));
            Assert.Equal(ErrorType.FileNotExist, license.LastError);

            // Eight bytes: the two lengths and nothing else.
            File.WriteAllBytes(file, LicenseFile(0, 0, 0));
            Assert.False(license.ReadLicenseData(file));
            Assert.Equal(ErrorType.WrongFileFormat, license.LastError);

            // The key and the IV would run past the end of the file.
            File.WriteAllBytes(file, LicenseFile(16, 16, 20));
            Assert.False(license.ReadLicenseData(file));
            Assert.Equal(ErrorType.WrongFileFormat, license.LastError);

            // A key of a size the cipher does not take.
            File.WriteAllBytes(file, LicenseFile(7, 16, 7 + 16 + 16));
            Assert.False(license.ReadLicenseData(file));
            Assert.Equal(ErrorType.ErrorReadingData, license.LastError);

            // A well-sized key and IV, then data that is no whole cipher block.
            File.WriteAllBytes(file, LicenseFile(16, 16, 16 + 16 + 5));
            Assert.False(license.ReadLicenseData(file));
            Assert.Equal(ErrorType.ErrorReadingData, license.LastError);
            Assert.Equal("", license.ApplicationIdentifier);

            Directory.Delete(folder, true);
        }
    }
}
