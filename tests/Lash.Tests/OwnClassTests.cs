/*
 * Two standalone checks. LashAudio.Load must refuse a folder whose wav is not 16-bit PCM. On a
 * Host-built Lash, the attachments must find whip_hand under hand_R and return null for an unknown
 * name.
 */
using System.IO;
using Lash.Example;
using Wish.Lash;
using Xunit;

namespace Lash.Tests {
public class OwnClassTests {
 [Fact] public void AudioRefusesAFileThatIsNotA16BitPcmWav() {
  var dir = Directory.CreateTempSubdirectory("lash").FullName;
  try {
   // A RIFF/WAVE start followed by text instead of chunks.
   var wav = Path.Combine(dir, "x.wav"); File.WriteAllText(wav, "RIFF0000WAVEnot audio");
   Assert.Throws<InvalidDataException>(() => LashAudio.Load(dir));
   // A well-formed header for mono PCM at 8000 Hz with 8 bits per sample, so only the bit depth is
   // wrong.
   using (var w = new BinaryWriter(File.Create(wav))) { w.Write("RIFF".ToCharArray()); w.Write(36 + 4); w.Write("WAVEfmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8); w.Write("data".ToCharArray()); w.Write(4); w.Write(0); }
   Assert.Throws<InvalidDataException>(() => LashAudio.Load(dir));
  } finally { Directory.Delete(dir, true); }
 }

 [Fact] public void AttachmentHangsUnderItsBone() {
  // The host is quit in finally, because this class has no Dispose.
  var host = new Host();
  try {
   var attachments = host.Lash.GetComponent<LashController>().Visual.GetComponent<LashAttachments>();
   var hand = attachments.Find("whip_hand"); Assert.Equal("hand_R", hand.parent.name); Assert.Null(attachments.Find("nowhere"));
  } finally { host.Quit(); }
 }
}
}
