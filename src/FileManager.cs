/*
 * Stores one binary file under the persistent folder and gives the caller's callback a
 * BinaryWriter or BinaryReader, so the caller alone decides the byte layout. Saving writes on a
 * background task and replaces any older file; loading reads all bytes first and reports false
 * when there is no file. The path is rebuilt on every access from
 * GameManager.instance.persistentPath, so that instance must exist before any member is used.
 */
using System;
using UnityEngine;
using System.IO;
using System.Threading.Tasks;

[Serializable]
public class FileManager
{
    [SerializeField] private string relativePath = "Saves";
    [SerializeField] private string fileName = "default";
    [SerializeField] private string fileType = ".ledzip";

    /// <summary>
    /// With the defaults this is persistentPath combined with "Saves" and "default.ledzip".
    /// </summary>
    private string FullPath => Path.Combine(GameManager.instance.persistentPath, relativePath, fileName + fileType);

    public bool Exists => File.Exists(FullPath);

    public async Task SaveAsync(Action<BinaryWriter> writeAction)
    {
        // The path is read once on the calling thread, so the background task only uses a plain
        // string.
        string path = FullPath;
        string directory = Path.GetDirectoryName(path);

        if (!Directory.Exists(directory))
            Directory.CreateDirectory(directory);

        await Task.Run(() =>
        {
            // FileMode.Create truncates an existing file, so a shorter save leaves no old bytes at
            // its end.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                // writeAction runs inside Task.Run, off the calling thread.
                writeAction(writer);
            }
        });
    }

    public async Task<bool> LoadAsync(Action<BinaryReader> readAction)
    {
        string path = FullPath;
        // No file means readAction is never called.
        if (!File.Exists(path)) return false;

        // The file is read in the background; readAction then runs on the caller's thread, where
        // it may use the engine (instantiate objects, read names).
        byte[] data = await Task.Run(() => File.ReadAllBytes(path));
        using (MemoryStream ms = new MemoryStream(data))
        using (BinaryReader reader = new BinaryReader(ms))
        {
            readAction(reader);
        }

        return true;
    }

    /// <summary>
    /// Returns true only when a file was there and was deleted.
    /// </summary>
    public bool Delete()
    {
        string path = FullPath;
        if (File.Exists(path))
        {
            File.Delete(path);
            return true;
        }
        return false;
    }


    public string GetPath() => FullPath;
}
