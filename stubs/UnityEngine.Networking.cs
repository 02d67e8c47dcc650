// Plain stand-in for UnityEngine.Networking, written from Lash's calls; not Unity's code.
using System.IO;

namespace UnityEngine.Networking
{
public static partial class NetworkServer { public static bool active; }
public partial class NetworkWriter
{
    readonly MemoryStream ms = new MemoryStream(); readonly BinaryWriter w;
    public NetworkWriter() { w = new BinaryWriter(ms); }
    public void Write(float v) => w.Write(v);
    public void Write(bool v) => w.Write(v);
    public void Write(byte v) => w.Write(v);
    public void Write(int v) => w.Write(v);
    public void Write(Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
    /// <summary>
    /// Writes the object's instance ID, or 0 for none, where UNET writes the network ID of its
    /// NetworkIdentity.
    /// </summary>
    public void Write(GameObject g) => w.Write(g ? g.GetInstanceID() : 0);
    public byte[] ToArray() { w.Flush(); return ms.ToArray(); }
}
public partial class NetworkReader
{
    readonly BinaryReader r;
    public NetworkReader(byte[] data) { r = new BinaryReader(new MemoryStream(data)); }
    public float ReadSingle() => r.ReadSingle();
    public bool ReadBoolean() => r.ReadBoolean();
    public byte ReadByte() => r.ReadByte();
    public int ReadInt32() => r.ReadInt32();
    public Vector3 ReadVector3() => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
    public GameObject ReadGameObject() { var id = r.ReadInt32(); return Object.live.TryGetValue(id, out var o) && o is GameObject g && g ? g : null; }
}
}
