/*
 * Saves through FileManager under a fresh Main start, loads the file back and deletes it. A writer
 * callback fills the file and a reader callback reads the same values back in the same order. The
 * file sits at Saves/<fileName>.ledzip under the game manager's persistent path, and each async
 * task is awaited by stepping the engine.
 */
using System.IO;
using System.Threading.Tasks;
using Xunit;

public class FileTests
{
    [Fact]
    public void SaveThenLoadRoundTripsUnderTheGameManager()
    {
        Harness.StartMain();
        var file = Scenes.Set(new FileManager(), "fileName", "roundtrip");

        Task save = file.SaveAsync(writer => { writer.Write(42); writer.Write("text"); });
        Assert.True(UnityEngine.Engine.RunUntil(() => save.IsCompleted));
        Assert.Equal(Path.Combine(GameManager.instance.persistentPath, "Saves", "roundtrip.ledzip"), file.GetPath());
        Assert.True(file.Exists);

        int number = 0;
        string text = null;
        Task<bool> load = file.LoadAsync(reader => { number = reader.ReadInt32(); text = reader.ReadString(); });
        Assert.True(UnityEngine.Engine.RunUntil(() => load.IsCompleted));
        Assert.True(load.Result);
        Assert.Equal(42, number);
        Assert.Equal("text", text);

        save = file.SaveAsync(writer => writer.Write((byte)1)); // replaces the whole file
        Assert.True(UnityEngine.Engine.RunUntil(() => save.IsCompleted));
        // A later save that writes one byte leaves a file of length 1, so saving replaces the old
        // contents.
        Assert.Equal(1, new FileInfo(file.GetPath()).Length);
        Assert.True(file.Delete());
        // Delete reports false when there is no file left to remove.
        Assert.False(file.Delete());
        load = file.LoadAsync(reader => number = -1);
        Assert.True(UnityEngine.Engine.RunUntil(() => load.IsCompleted));
        Assert.False(load.Result);
        // Loading a missing file returns false without calling the reader, so number keeps the 42
        // read earlier.
        Assert.Equal(42, number);
    }
}
