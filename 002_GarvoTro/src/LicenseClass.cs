/*
 * Reads a license file laid out as two Int32 lengths, a key block and an IV block of those
 * lengths, then a Rijndael-encrypted payload holding two strings. ReadLicenseData stores those
 * strings as the application identifier and company name. On failure it returns false and records
 * the failing step in the error field. The read-only properties expose the stored values.
 */
using System;

using System.Security.Cryptography;
using System.IO;

namespace GarvoTro
{
  /// <summary>
  /// Enumeration for last operation.
  /// </summary>
  public enum ErrorType
  {
    None = 0,
    FileNotExist,
    AccessNotAllowed,
    ErrorOpenFile,
    WrongFileFormat,
    ErrorReadingData,
  }

  public class LicenseClass
  {
    #region Private Fields

    private string AppIdf;
    private string Company;
    /// <summary>
    /// Set by each failing step of ReadLicenseData; a successful read leaves it unchanged.
    /// </summary>
    private ErrorType error;
    #endregion

    #region Constructor

    public LicenseClass()
    {
      AppIdf = "";
      Company = "";
      error = ErrorType.None;
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Get fields which were read from Licensing File
    /// </summary>
    /// 
    public string ApplicationIdentifier
    {
      get { return AppIdf; }
    }

    public string CompanyName
    {
      get { return Company; }
    }

    public ErrorType LastError
    {
      get { return error; }
    }

    #endregion

    #region Read License File
    public Boolean ReadLicenseData(string LicenseFilename)
    {
      FileStream fileStream = null;
      BinaryReader r = null;
      CryptoStream cs = null;

      try
      {
        /////////////////////////////
        // Check input file
        /////////////////////////////
        if (!File.Exists(LicenseFilename))
        {
          error = ErrorType.FileNotExist;
          return false;
        }
        // A SecurityException maps to AccessNotAllowed; any other failure to open maps to
        // ErrorOpenFile.
        try
        {
          fileStream = new System.IO.FileStream(LicenseFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        }
        catch (System.Security.SecurityException)
        {
          /// Return false if no permission to the file
          error = ErrorType.AccessNotAllowed;
          return false;
        }
        catch
        {
          error = ErrorType.ErrorOpenFile;
          return false;
        }

        /// Check length message
        if (fileStream.Length <= 8)
        {
          error = ErrorType.WrongFileFormat;
          return false;
        }

        r = new BinaryReader(fileStream);

        /////////////////////////////
        // Extract encryption data : LegalKey and Init Vector (IV) 
        /////////////////////////////
        Int32 legalKeyLength = r.ReadInt32();
        Int32 ivLength = r.ReadInt32();

        // The 8-byte header plus both declared blocks must fit in the file; for example, lengths
        // 32 and 16 need at least 56 bytes.
        if (fileStream.Length < (8 + legalKeyLength + ivLength))
        {
          error = ErrorType.WrongFileFormat;
          return false;
        }


        // A negative length throws here and reaches the outer catch as ErrorReadingData.
        Byte[] legalKey = new Byte[legalKeyLength];
        r.Read(legalKey, 0, legalKeyLength);

        Byte[] iv = new Byte[ivLength];
        r.Read(iv, 0, ivLength);


        /////////////////////////////
        // Read closed message from Stream
        /////////////////////////////
        Rijndael rijndael = Rijndael.Create();
        // Decryption reads on from the stream's current position, so the ciphertext must begin
        // right after the IV block.
        cs = new CryptoStream(fileStream,
                                rijndael.CreateDecryptor(iv, legalKey),
                                CryptoStreamMode.Read);

        r = new BinaryReader(cs);
        // ReadString expects each string to be prefixed with its 7-bit-encoded length, as
        // BinaryWriter.Write(string) writes it.
        AppIdf = r.ReadString();
        Company = r.ReadString();

      }
      catch
      {
        error = ErrorType.ErrorReadingData;
        return false;
      }
      finally
      {
        try
        {
          if (r != null)
            r.Close();
          if (cs != null)
            cs.Close();
        }
        catch
        {
          // Closing a CryptoStream over data that did not decrypt throws again: the refusal stands.
        }
        // The file is closed outside the inner try, so its handle is released even if closing the
        // reader or crypto stream threw.
        if (fileStream != null)
          fileStream.Close();

      }

      return true; // No error return
    }
    #endregion


  }
}
