/*
 * File-system helpers for importing glTF models. They find the model file in a folder, copy it
 * with its .bin buffer into a Models folder under Application.dataPath, load it with GLTFUtility,
 * and check a JSON version file. Copy helpers build destination paths from the source names, and
 * naming helpers derive display names and numbered duplicates.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class FileHandling {
    /// <summary>
    /// Extensions are compared by exact string, so the check is case-sensitive and ".GLB" is not
    /// accepted.
    /// </summary>
    public static List<string> acceptableModelFileExtensions = new List<string> { ".gltf", ".glb" };

    public static bool CheckCurrentVersion(string folderpath) {
        try {
            AppVersion ver;
            // Reads the whole file at the given path as JSON. An unparsable file yields null from
            // Helper.FromJson, and the catch below turns the resulting exception into false.
            ver = Helper.FromJson<AppVersion>(Helper.StringFromFile(folderpath));
            return ver.version == "1.0";
        }
        catch(System.Exception e) {
            Debug.LogError(e);
            return false;
        }
    }

    public static bool CopyDirectory(string sourceDir, string destDir, bool copySubDirs = true) {
        if(!Directory.Exists(sourceDir))
            return false;

        // Appends the source folder's name unless the destination already ends with it, e.g.
        // source C:/a/Models with destination D:/b copies into D:/b/Models.
        if(Path.GetFileName(sourceDir) != Path.GetFileName(destDir))
            destDir = Path.Combine(destDir, Path.GetFileName(sourceDir));

        if(!Directory.Exists(destDir))
            Directory.CreateDirectory(destDir);

        DirectoryInfo dir = new DirectoryInfo(sourceDir);
        DirectoryInfo[] dirs = dir.GetDirectories();

        FileInfo[] files = dir.GetFiles();
        foreach(FileInfo file in files) {
            string tempPath = Path.Combine(destDir, file.Name);
            // Files that already exist at the destination are overwritten.
            file.CopyTo(tempPath, true);
        }

        if(copySubDirs) {
            foreach(DirectoryInfo subdir in dirs) {
                string tempPath = Path.Combine(destDir, subdir.Name);
                // tempPath already ends with the subfolder's name, so the recursive call does not
                // append it a second time.
                CopyDirectory(subdir.FullName, tempPath, copySubDirs);
            }
        }
        return true;
    }

    public static string CopyFile(string from, string to) {
        // When to is not an existing file, it is treated as a folder: it is created if needed and
        // the source file name is appended. An existing file as the target makes CopyTo throw,
        // because that overload does not overwrite.
        if(!File.Exists(to)) {
            if(!Directory.Exists(to))
                Directory.CreateDirectory(to);
            to = Path.Combine(to, Path.GetFileName(from));
        }
        FileInfo toMake = new FileInfo(from);
        toMake.CopyTo(to);
        return to;
    }

    public static GameObject LoadObjectFromGLTF(string path) {
        return Siccity.GLTFUtility.Importer.LoadFromFile(path);
    }

    public static void CopyModelToTemporarySave(string path, int mID) {
        // Copies into Models/<mID> under the data path. For car.gltf the sibling buffer path is
        // car.bin, formed by replacing the last four characters.
        string otherLocation = Path.Combine(Application.dataPath, "Models", mID.ToString());
        Directory.CreateDirectory(otherLocation);
        CopyFile(path, otherLocation);
        string binPath = path.Substring(0, path.Length - 4) + "bin";
        if(File.Exists(binPath)) {
            CopyFile(binPath, otherLocation);
        }
    }

    public static void CopyModelToTemporarySave(string path) {
        // Uses a folder named after the file itself, e.g. Models/car.gltf/car.gltf, because
        // CopyFile turns the non-existent target into a folder.
        string copyTo = Path.GetFileName(path);
        copyTo = Path.Combine(Application.dataPath, "Models", copyTo);
        CopyFile(path, copyTo);
        string binPath = path.Substring(0, path.Length - 4) + "bin";
        if(File.Exists(binPath)) {
            CopyFile(binPath, copyTo);
        }
    }

    public static string GetFileName(string path) {
        return Path.GetFileName(path);
    }

    public static string GetDirectoryName(string path) {
        return Path.GetDirectoryName(path);
    }

    public static string GetFullPathWithoutExtension(string path) {
        return Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
    }

    /// <summary>
    /// Gets a model name, given the path. Accounts for Sketchfab.
    /// </summary>
    public static string GetModelName(string path) {
        string fileName = Path.GetFileNameWithoutExtension(path);
        // For a path like downloads/Robot/scene.gltf, the name becomes the parent folder's name,
        // Robot.
        if(fileName.Contains("scene")) {
            fileName = Path.GetFileName(Path.GetDirectoryName(path));
        }
        return fileName;
    }

    public static string GetModelFile(string path) {
        // A folder returns its first accepted model file in Directory.GetFiles order, or an empty
        // string if it has none. Any other path is returned unchecked.
        if(IsDirectory(path)) {
            foreach(string f in Directory.GetFiles(path)) {
                if(IsAcceptableModelFile(f))
                    return f;
            }
            return string.Empty;
        } else
            return path;
    }
    public static bool IsAcceptableModelFile(string path) {
        return acceptableModelFileExtensions.Contains(Path.GetExtension(path));
    }

    public static string GetSceneFolder(string path) {
        return path;
    }

    public static bool IsDirectory(string path) {
        // Throws if the path does not exist.
        FileAttributes attr = File.GetAttributes(path);
        return attr.HasFlag(FileAttributes.Directory);
    }

    public static string NameDuplicateFile(string fileName) {
        // Bumps a number after the last space: "Model 3" gives "Model 4". "Model" fails to parse,
        // leaves found at 0 and gives "Model 1".
        int found = 0;
        int spaceIndex = fileName.LastIndexOf(" ");
        if(int.TryParse(fileName.Substring(spaceIndex + 1), out found)) {
            fileName = fileName.Substring(0, spaceIndex);
        }
        found++;

        return string.Format("{0} {1}", fileName, found);
    }
}
