/*
 * Classifies an installer file and fills in a display name, a reference link, silent-install
 * switches and an archive flag for that kind. The filename constructor first sets type from the
 * path text or the embedded manifest, then passes it to ParseType. ParseType is public, so a type
 * string can also be applied directly after the parameterless constructor. The properties only
 * expose the fields these two steps set.
 */
using IBuilder.PeTools;
using System;

namespace IBuilder.Tools
{
  internal class InstallerInfo {
    /// <summary>
    /// These stay null unless a ParseType case assigns them; unmatched types leave everything but
    /// name null.
    /// </summary>
    private string filename, type, name, link, parameters;
    private bool isarchive = false;

    public string Type { get { return type; } }

    public string Name { get { return name; } }
    public string Link { get { return link; } }
    public string Parameters { get { return parameters; } }
    public string UninstallParameters { get { return parameters; } }
    public bool IsArchive { get { return isarchive; } }

    public InstallerInfo()
    {
    }

    public InstallerInfo(string filename) {
      this.filename = filename;
      this.GetInstallerType();
      this.ParseType(this.type);
    }

    private void GetInstallerType() {
      string manifest = "";
      // Any path containing "msiexec.exe" or ".msi" anywhere, in any case, counts as msi without
      // the file being opened.
      string s = filename.ToLower();
      if (s.Contains("msiexec.exe") || s.Contains(".msi")) {
        type = "msi";
      } else {
        // If extraction throws, manifest stays empty, no test below matches, type stays null, and
        // ParseType falls to its default.
        try {
          manifest = ExtractResource.GetManifestString(filename).ToLower();
        }
        catch (Exception) { }
        // First match wins, so the order matters: a manifest mentioning both "inno" and "nsis"
        // becomes innosetup. Two-word tests only need both words somewhere in the text, not next
        // to each other.
        if (manifest.Contains("installshield")) { type = "installshield"; }
        else if (manifest.Contains("inno")) { type = "innosetup"; }
        else if (manifest.Contains("nsis")) { type = "nsis"; }
        else if (manifest.Contains("smart") && manifest.Contains("install")) { type = "smartinstallmaker"; }
        else if (manifest.Contains("tarma")) { type = "tarmasetup"; }
        else if (manifest.Contains("winzip") && manifest.Contains("sfx")) { type = "winzipsfx"; }
        else if (manifest.Contains("7z") && manifest.Contains("sfx")) { type = "sevenzipsfx"; }
        else if (manifest.Contains("winrar") && manifest.Contains("sfx")) { type = "winrarsfx"; }
        else if (manifest.Contains("factory")) { type = "setupfactory"; }
        else if (manifest.Contains("gdgsoft.pb")) { type = "gdgsoftpb"; }
        else if (manifest.Contains("autoit")) { type = "autoit"; }
        else if (manifest.Contains("sfxcab")) { type = "sfxcab"; }
        else if (manifest.Contains("samlogic")) { type = "visualinstaller"; }
      }
    }

    /// <summary>
    /// Keys are matched case-sensitively in lower case. A null or unknown key only resets name to
    /// "". Fields a case does not assign keep whatever they held before, so a second call can mix
    /// values from two types.
    /// </summary>
    public void ParseType(string type) {
      switch (type)
      {
        case "msi":
          name = "Microsoft Windows Installer";
          link = "msiexec.exe";
          parameters = "/qn /norestart";
          break;
        case "innosetup":
          name = "Inno Setup Installer";
          link = "http://www.jrsoftware.org/ishelp/index.php?topic=setupcmdline";
          parameters = "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART";
          break;
        case "nsis":
          name = "NSIS (Nullsoft Scriptable Install System)";
          link = "http://nsis.sourceforge.net/Docs/Chapter3.html#3.2.3";
          parameters = "/S";
          break;
        case "installshield":
          name = "InstallShield";
          link = "http://helpnet.installshield.com/installshield18helplib/IHelpSetup_EXECmdLine.htm#wp1039936";
          parameters = "/s";
          break;
        case "setupfactory":
          name = "Setup Factory";
          link = "http://www.indigorose.com/webhelp/suf9/Program_Reference/Command_Line_Options.htm";
          parameters = "/S";
          break;
        // This case and the next few set no parameters, so Parameters keeps its earlier value,
        // which is null on a fresh instance.
        case "visualinstaller":
          name = "Visual Installer";
          link = "www.samlogic.net/visual-installer";
          break;
        case "smartinstallmaker":
          name = "Smart Install Maker";
          link = "www.sminstall.com";
          break;
        case "tarmasetup":
          name = "Tarma Setup";
          link = "http://www.tarma.com/products/setup/";
          break;
        // isarchive marks the self-extracting-archive kinds; only this case and three others set
        // it.
        case "winzipsfx":
          name = "WinZip Self-Extractor";
          link = "http://kb.winzip.com/kb/entry/115/";
          parameters = "/auto";
          isarchive = true;
          break;
        case "winrarsfx":
          name = "WinRAR Self-Extractor";
          link = "http://www.rarlab.com/";
          parameters = "-s";
          isarchive = true;
          break;
        case "autoit":
          name = "AutoIt Script";
          link = "www.autoitscript.com/";
          break;
        case "sfxcab":
          name = "Microsoft SFX CAB Module";
          link = "http://msdn.microsoft.com/en-us/library/bb417343.aspx";
          parameters = "-s";
          isarchive = true;
          break;
        case "sevenzipsfx":
          name = "7-Zip SFX Module";
          link = "http://7zsfx.info/en/switches.html";
          parameters = "-gm2";
          isarchive = true;
          break;
        default:
          name = "";
          break;
      }
    }
  }
}
