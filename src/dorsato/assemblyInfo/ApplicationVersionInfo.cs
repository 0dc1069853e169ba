using System;
using System.Reflection;
using System.Windows;
using System.IO;

namespace dorsato.assemblyInfo
{
  /// <summary>
  /// Classe für die Auswertung von Assembly Informationen
  /// </summary>
  public static class ApplicationVersionInfo
  {

    /// <summary>
    /// Rückgabe der Version als string in folgender Form : Major.Minor (1.0)
    /// </summary>
    public static string ShortVersionString
    {
      get
      {
        //Rückgabe der aktuellen Version
        Version v = Assembly.GetExecutingAssembly().GetName().Version;
        return v.Major.ToString() + "." + v.Minor.ToString();
      }
    }

    /// <summary>
    /// Rückgabe der Version als string in folgender Form : Major.Minor.Build (1.0.0)    
    /// </summary>
    public static string MediumVersionString
    {
      get
      {
        //Rückgabe der aktuellen Version
        Version v = Assembly.GetExecutingAssembly().GetName().Version;
        return v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString();
      }
    }

    /// <summary>
    /// Rückgabe der Version als string in folgender Form : Major.Minor.Build.Revision (1.0.0.23)
    /// </summary>
    public static string LongVersionString
    {
      get
      {
        //Rückgabe der aktuellen Version
        Version v = Assembly.GetExecutingAssembly().GetName().Version;
        return v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString() + "." + v.Revision.ToString();
      }
    }


    /// <summary>
    /// Rückgabe des aktuellen Workingsdirectory
    /// </summary>
    public static string CurrentApplicationPath
    {
      get
      {
        return System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
      }
    }


    /// <summary>
    /// Ausgabe / ausrechnen des Datums wann Komponente kompiliert worde.
    /// Das Datum basiert auf der aktuellen Windows-Systemzeit
    /// </summary>
    /// <returns></returns>
    public static DateTime BuildDateOfAsteriskVersion()
    {

      // Setup a base date for the 2K seconds.
      DateTime dtmBase = new DateTime(2000, 1, 1);

      // Split the version string up into its components.
      string[] strFullName = Assembly.GetExecutingAssembly().FullName.Split(new char[] { ',' });
      // FullName reads "Name, Version=a.b.c.d, Culture=..., PublicKeyToken=...", so item 1 is the
      // version part, strVersion[2] the Build and strVersion[3] the Revision. Build counts days
      // and Revision two-second steps: build 2505 with revision 1234 gives the base plus 2505 days
      // and 2468 s (00:41:08).
      string[] strVersion = strFullName[1].Split(new char[] { '.' });

      // Add the Build amount in days to the base date.
      // This is the Build value of the version in the format 
      // "1.0.*"  
      dtmBase = dtmBase.AddDays(Int32.Parse(strVersion[2]));

      // Add the Revision amount in seconds to the base date.
      // This is the Revision value of the version in the 
      // format "1.0.2505.*".
      dtmBase = dtmBase.AddSeconds(Int32.Parse(strVersion[3]) * 2);

      //Damit die aktuellen Sommer - und Winterzeit eingerechnet wird.
      int iMonat = dtmBase.Month;
      bool bolAktuelleSommerZeit;
      // Summer time is judged by calendar month alone, May to October, not by the actual
      // transition days.
      if (iMonat > 4 && iMonat < 11)  //Aktuell Sommerzeit  
        bolAktuelleSommerZeit = true;
      else
        bolAktuelleSommerZeit = false;

      // The extra hour is added only when the local time zone also reports daylight saving for
      // this date; the single & evaluates both sides.
      if (dtmBase.IsDaylightSavingTime() & bolAktuelleSommerZeit)
      {
        // Um die Zeitdifferenz von einer 
        // Sommerzeit und Normalzeit zu berücksichtigen. 
        dtmBase = dtmBase.AddHours(1);
      }
      // The result has DateTimeKind.Unspecified.
      return dtmBase;
    }

  }
}
