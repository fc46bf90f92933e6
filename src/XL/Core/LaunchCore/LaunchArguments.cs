/*
 * Builds the Java command line for the selected version from shared Launcher state: heap size and
 * extra JVM options, the version's JVM arguments, a classpath of non-native library jars, the
 * client jar and the main class. ToArguments is the entry point; it resets the static builder and
 * then calls JavaArguments. Native jar paths are collected into Launcher.JsonInfo.natives instead
 * of the classpath. The game arguments are substituted and stored back on Launcher.JsonInfo.
 * Repeat, also used by the file verifier, thins duplicate libraries by name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using XL.Core.Tools;

namespace XL.Core.LaunchCore
{
    /// <summary>
    /// 启动参数
    /// </summary>
    public class LaunchArguments
    {
        /// <summary>
        /// Java参数
        /// </summary>
        private static StringBuilder ArgumentsBuilder { get; set; }

        public static void JavaArguments()
        {
            //添加内存限制
            if (Launcher.LaunchInfo.Java.AutoMemory) ArgumentsBuilder.Append(" -Xmx" + Performance.FreeRAM() + "M");
            else ArgumentsBuilder.Append(" -Xmx" + Launcher.LaunchInfo.Java.Memory + "M");
            ArgumentsBuilder.Append(" " + Launcher.LaunchInfo.Java.MoreValue + " ");
            //添加Json里的Arguments
            Launcher.JsonInfo.Arguments.JVM = Launcher.JsonInfo.Arguments.JVM
                .Replace("${natives_directory}", Launcher.LaunchInfo.Game.GamePath + string.Format("\\versions\\{0}\\{1}-natives", Launcher.LaunchInfo.Game.Selected_Version, Launcher.LaunchInfo.Game.Selected_Version))
                .Replace("${launcher_name}", "XMCL.Core")
                .Replace("${launcher_version}", "3")
                .Replace("${classpath}", "");
            ArgumentsBuilder.Append(Launcher.JsonInfo.Arguments.JVM + " ");
        }

        /// <summary>
        /// 转化成启动参数字符串
        /// </summary>
        /// <returns></returns>
        public static string ToArguments()
        {
            ArgumentsBuilder = new StringBuilder();
            JavaArguments();

            // Duplicate names are thinned by Repeat before any path is built.
            List<Library> libraries = Repeat(XL.Core.LaunchCore.Libraries.Get());
            // natives is replaced with a fresh list on each call, so repeated launches don't pile
            // up entries.
            Launcher.JsonInfo.natives = new List<string>();
            foreach (Library library in libraries)
            {
                // Each entry ends with ';', the Windows classpath separator. For example, Path
                // org\lwjgl, Name lwjgl and Version 3.2.2 give
                // GamePath\libraries\org\lwjgl\lwjgl\3.2.2\lwjgl-3.2.2.jar;
                if (!library.IsNatives) ArgumentsBuilder.Append(Launcher.LaunchInfo.Game.GamePath + string.Format("\\libraries\\{0}\\{1}\\{2}\\{3}-{4}.jar", library.Path, library.Name, library.Version, library.Name, library.Version) + ";");
                else
                {
                    string LibraryPath;
                    // OperatingSystem holds "64" or "32" for arch-specific natives, giving a file
                    // name ending natives-windows-64.jar.
                    if (library.OperatingSystem != null) LibraryPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\libraries\\{0}\\{1}\\{2}\\{3}-{4}-natives-windows-{5}.jar", library.Path, library.Name, library.Version, library.Name, library.Version, library.OperatingSystem);
                    else LibraryPath = Launcher.LaunchInfo.Game.GamePath + string.Format("\\libraries\\{0}\\{1}\\{2}\\{3}-{4}-natives-windows.jar", library.Path, library.Name, library.Version, library.Name, library.Version);

                    Launcher.JsonInfo.natives.Add(LibraryPath);
                }
            }

            //添加主类的Jar
            if (Launcher.JsonInfo.InheritsFrom) ArgumentsBuilder.Append(Launcher.LaunchInfo.Game.GamePath + string.Format("\\versions\\{0}\\{1}.jar", Launcher.JsonInfo.Id, Launcher.JsonInfo.Id) + " ");
            else ArgumentsBuilder.Append(Launcher.LaunchInfo.Game.GamePath + string.Format("\\versions\\{0}\\{1}.jar", Launcher.LaunchInfo.Game.Selected_Version, Launcher.LaunchInfo.Game.Selected_Version) + " ");

            ArgumentsBuilder.Append(Launcher.JsonInfo.MainClass);

            Launcher.JsonInfo.Arguments.Game = Launcher.JsonInfo.Arguments.Game
                .Replace("${version_name}", Launcher.JsonInfo.Id)
                .Replace("${game_directory}", Launcher.LaunchInfo.Game.GamePath)
                .Replace("${assets_root}", Launcher.LaunchInfo.Game.GamePath + "\\assets")
                .Replace("${assets_index_name}", Launcher.JsonInfo.AssetIndex["id"].ToString())
                .Replace("${version_type}", Launcher.JsonInfo.Type)
                .Replace("${user_properties}", "{}");

            // Double spaces left by empty settings, such as an empty MoreValue, are collapsed in
            // one pass; three spaces in a row become two.
            ArgumentsBuilder = new StringBuilder(ArgumentsBuilder.ToString().Replace("  ", " "));

            return ArgumentsBuilder.ToString();
        }

        /// <summary>
        /// Works in place on the list it is given and returns that same list, so the caller's list
        /// shrinks too. Between two same-named entries without letters, the lower System.Version is
        /// removed; for example, 1.2.3 against 1.10.0 keeps 1.10.0.
        /// </summary>
        public static List<Library> Repeat(List<Library> libraries)
        {
            for (int i = 0; i < libraries.Count; i++)
            {
                Library library1 = libraries[i];
                for (int j = 0; j < libraries.Count; j++)
                {
                    // Only pairs with j after i are compared, so each pair is seen once.
                    if (j > i)
                    {
                        Library library2 = libraries[j];
                        if (library1.Name == library2.Name)
                        {
                            if (Regex.IsMatch(library1.Version, "[a-zA-Z]"))
                            {
                                // A version containing any letter is dropped in favour of its
                                // partner. If both contain letters, the earlier one is removed.
                                // The entry that moves into slot i is then compared from the start.
                                libraries.Remove(library1);
                                i--;
                                break;
                            }
                            if (Regex.IsMatch(library2.Version, "[a-zA-Z]"))
                            {
                                // The entry that moves into slot j is compared next.
                                libraries.Remove(library2);
                                j--;
                                continue;
                            }
                            // Equal versions, and versions that don't parse as System.Version,
                            // keep both entries.
                            if (!Version.TryParse(library1.Version, out Version version1) || !Version.TryParse(library2.Version, out Version version2)) continue;
                            // After the earlier entry is removed, i steps back and the break
                            // restarts the comparison for the entry that slid into slot i.
                            if (version2 > version1) { libraries.Remove(library1); i--; break; }
                            if (version2 < version1) { libraries.Remove(library2); j--; }
                        }
                    }
                }
            }
            return libraries;
        }
    }
}
