/*
 * Reads and writes image and annotation files whose bytes are stored lowered by 0x35, handing them
 * to web callers as streams or strings. DecryptFile reads a file in chunks and adds 0x35 back when
 * the password is empty, and GetStream and GetAnnotations both call it with an empty password.
 * SaveAnnotations and SaveEditedImages apply the matching subtraction, and text passes through
 * windows-1252 both ways. Logging and zone saving use HttpContext.Current, so they need an active
 * request.
 */
using System;
using System.Web;
using System.Text;
using System.IO;

namespace SolraTro
{
  public class SolraTro
  {
    public static MemoryStream  GetStream(string TIFFFilePath)
    {
      return new SampleCrypto().DecryptFile(TIFFFilePath, "");
    }

    public static string  GetAnnotations(string AnFilePath)
    {
      // A null or empty path returns an empty annotation element without touching the file system.
      if (string.IsNullOrEmpty(AnFilePath))
        return "<nots_annot></nots_annot>";

      FileInfo fi = new FileInfo(AnFilePath);
      if (fi.Exists)
      {
        SampleCrypto crypto = new SampleCrypto();
        MemoryStream output = crypto.DecryptFile(AnFilePath,"");
        Encoding enc = Encoding.GetEncoding("windows-1252");
        // GetBuffer can be longer than the written data, so only Length bytes are decoded.
        String sAnnot = enc.GetString(output.GetBuffer(), 0, (int)output.Length);
        
        output.Close();
        
        return sAnnot;
      }
      
      return "<ts_annot></ts_annot>";
    }

    public static bool  SaveAnnotations(string FilePath, string Annotations)
    {
      try
      {
        writeToTSLog(Annotations + ":-:" + FilePath);

        // An empty string means delete the annotation file, and the result is true whether or not
        // a file existed.
        if (Annotations == "")
        {
          FileInfo fi = new FileInfo(FilePath);
          if (fi.Exists)
            fi.Delete();

          return true;
        }

        SampleCrypto crypto = new SampleCrypto();
        FileStream obfsOutStream = new FileStream(FilePath, FileMode.Create, FileAccess.Write);

        Encoding enc = Encoding.GetEncoding("windows-1252");
        StreamWriter sr = new StreamWriter(obfsOutStream, enc);

        // Each byte is lowered by 0x35, so 'A' (0x41) becomes 0x0C; the bytes are turned back into
        // a windows-1252 string so the writer's matching encoding puts the same bytes on disk.
        Annotations = enc.GetString(crypto.EncryptAnnot(Annotations));

        sr.Write(Annotations);
        
        sr.Close();
        obfsOutStream.Close();
        return true;
      }
      catch (Exception ex)
      {
        // Any failure is logged and reported as false rather than thrown.
        writeToTSLog(ex.ToString());
        return false;
      }
    }



    public static bool SetZonedImage(string sFilePath, MemoryStream msImageSection)
    {
      // Using System.Drawing this method can be extended to scale, resize or write these images to a server location
      System.Drawing.Bitmap bImage = new System.Drawing.Bitmap(msImageSection);
      // The bitmap is written as TIFF to the path held in the session key "ts_zone_file".
      bImage.Save(HttpContext.Current.Session["ts_zone_file"].ToString(), System.Drawing.Imaging.ImageFormat.Tiff);

      return true;
    }

    public static void writeToTSLog(string s)
    {
      // Change this to somewhre that the account that has permission to run IIS has access
      string fileName = "d:/yourlogfile.txt";
      
      // Each entry appends the time, the raw request URL, the message and a blank line; any error
      // is swallowed so logging never fails the caller.
      try
      {
        // Open or create the file and write the log
        StreamWriter sw = new StreamWriter(fileName, true);
        if (sw != null)
        {
          sw.WriteLine(DateTime.Now + ":" + HttpContext.Current.Request.RawUrl);
          sw.WriteLine(s);
          sw.WriteLine();
          sw.Flush();
          sw.Close();
        }
      }
      catch (Exception)
      {
      }
    }

    public static string ContentType(string ext)
    {    
      // Matching ignores case, and unknown extensions fall back to text/html.
      switch (ext.ToLower())
      { 
          case ".doc": return "application/msword"; 
          case ".pdf": return "application/pdf"; 
          case ".ppt": return "application/ms-powerpoint"; 
          case ".xls": return "application/vnd.ms-excel"; 
          default: return "text/html";  
      }    
    }

    public static bool Lock(string TIFFFileName)
    {
		// Lock always reports success, and UnLock does nothing.
		return true;
    }
    
    public static void UnLock(string TIFFFileName)
    {
    }

    public static void  SaveEditedImages(string TIFFFileName, MemoryStream[] TIFFStreams, string AnnotationFileName, string[] AnnotationStrings)
    {
      int iLen = TIFFStreams.Length;

      for(int i = 0; i < iLen; i++)
      {
        FileStream fs;

        // Stream 0 overwrites TIFFFileName; later streams insert _i before the extension, so
        // scan.tif with i = 2 becomes scan_2.tif.
        if(i == 0)
          fs = File.Create(TIFFFileName);
        else
           fs = File.Create(TIFFFileName.Substring(0,TIFFFileName.LastIndexOf(".")) + "_" + i + ".tif");

        BinaryWriter writer = new BinaryWriter(fs);

        int iLENGTH = (int)TIFFStreams[i].Length;
        byte[] tmp = TIFFStreams[i].GetBuffer();

        byte bOBF = 0x35;

        // Write image out to binary file
        for (int j = 0; j < tmp.Length; j++)
        {
          // Subtraction wraps modulo 256, so 0x10 becomes 0xDB; this changes the caller's stream
          // buffer in place, and only the first iLENGTH bytes are written.
          tmp[j] = (byte)(tmp[j] - bOBF);
        }

        writer.Write(tmp, 0, iLENGTH);
        writer.Close();
        fs.Close();

        // Later annotation names keep the text up to the last underscore, so scan_ann.xml with i =
        // 1 becomes scan_1_ann.xml; AnnotationStrings needs at least as many entries as
        // TIFFStreams.
        if(i == 0)
          SaveAnnotations(AnnotationFileName, AnnotationStrings[i]);
        else
          SaveAnnotations(AnnotationFileName.Substring(0,AnnotationFileName.LastIndexOf("_")) + "_" + i + "_ann.xml", AnnotationStrings[i]);
      }
    }
  }

  public class SampleCrypto
  {
    public byte[] EncryptAnnot(string anString)
    {
      System.Text.Encoding enc = System.Text.Encoding.GetEncoding("windows-1252");
      byte[] output = enc.GetBytes(anString);

      // Obfuscate data
      byte bOBF = 0x35;

      for (int i = 0; i < output.Length; i++)
      {
        // The byte cast wraps, so values below 0x35 end up near 0xFF.
        output[i] = (byte)(output[i] - bOBF);
      }
      return output;
    }


      public MemoryStream DecryptFile(string sFileIn,
          string sPassword)
      {
          try
          {
              // make output stream - do not close
              FileStream obfsInStream = new FileStream(sFileIn, FileMode.Open, FileAccess.Read);
              MemoryStream obfsOutStream = new MemoryStream();
              int iBUFFER = 4096;

              byte[] buffer = new byte[iBUFFER];
              int iInLength;

              // Obfuscation
              byte bOBF = 0x35;

            // Obfuscate file
              do
              {
                // Read in chunk
                iInLength = obfsInStream.Read(buffer, 0, iBUFFER);

                // Obfuscate chunk
                for (int i = 0; i < iInLength; i++)
                {
                  // Only obfuscate non encrypted TIFFs
                  if (sPassword == "")
                    buffer[i] = (byte)(buffer[i] + bOBF);
                }
                // Write obfuscated chunk out
                obfsOutStream.Write(buffer, 0, iInLength);
                  // Write all bytes out
                  obfsOutStream.Flush();

              } while (iInLength != 0);    // loop while input stream 

              obfsInStream.Close();

              // After the writes the stream's position is at its end, so a reader using Read must
              // rewind it first.
              return obfsOutStream;
          }
          catch (Exception ex)
          {
              throw ex;
          }
      }
  }
}
