using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Wish.Lash.Native {
/// <summary>
/// A plain text tree: `key value` lines, `key { ... }` blocks, "quoted strings" and # comments.
/// </summary>
public sealed class Data {
 public string Name, Value; public readonly List<Data> Children = new List<Data>();
 public static Data Load(string path) { var tokens = Tokens(File.ReadAllText(path)); int at = 0; var root = new Data { Name = Path.GetFileName(path) }; Parse(root, tokens, ref at, false); return root; }
 /// <summary>
 /// The first child with this name; a missing one throws, naming the key.
 /// </summary>
 public Data this[string name] { get { foreach (var c in Children) if (c.Name == name) return c; throw new KeyNotFoundException("Lash data: no '" + name + "' in '" + Name + "'"); } }
 public bool Has(string key) { foreach (var c in Children) if (c.Name == key) return true; return false; }
 public string S(string key, string fallback) { foreach (var c in Children) if (c.Name == key && c.Value != null) return c.Value; return fallback; }
 public float F(string key, float fallback) { var s = S(key, null); return s == null ? fallback : float.Parse(s, CultureInfo.InvariantCulture); }
 /// <summary>
 /// A value of several numbers, e.g. color "1 0.5 0.2".
 /// </summary>
 public float[] Floats(string key, params float[] fallback) { var s = S(key, null); return s == null ? fallback : Array.ConvertAll(s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), x => float.Parse(x, CultureInfo.InvariantCulture)); }
 static void Parse(Data parent, List<string> tokens, ref int at, bool nested) {
  while (at < tokens.Count) {
   var token = tokens[at++];
   if (token == "\n") continue;
   if (token == "}") { if (!nested) throw new InvalidDataException("Lash data: unexpected }"); return; }
   if (token == "{") throw new InvalidDataException("Lash data: block without a name");
   var node = new Data { Name = Unquote(token) }; parent.Children.Add(node);
   // A value and a block both belong on the key's own line.
   if (at < tokens.Count && tokens[at] != "{" && tokens[at] != "}" && tokens[at] != "\n") node.Value = Unquote(tokens[at++]);
   if (at < tokens.Count && tokens[at] == "{") { at++; Parse(node, tokens, ref at, true); }
  }
  if (nested) throw new InvalidDataException("Lash data: missing }");
 }
 static string Unquote(string token) => token.Length > 1 && token[0] == '"' ? token.Substring(1, token.Length - 2) : token;
 /// <summary>
 /// Splits into words, quoted strings, braces and line ends; a # outside quotes starts a comment.
 /// </summary>
 static List<string> Tokens(string text) {
  var tokens = new List<string>(); var word = new StringBuilder();
  void Flush() { if (word.Length > 0) { tokens.Add(word.ToString()); word.Clear(); } }
  for (int i = 0; i < text.Length; i++) {
   char c = text[i];
   if (c == '"') { Flush(); int end = text.IndexOf('"', i + 1); if (end < 0) throw new InvalidDataException("Lash data: open quote"); tokens.Add(text.Substring(i, end - i + 1)); i = end; }
   else if (c == '#') { while (i + 1 < text.Length && text[i + 1] != '\n') i++; }
   else if (c == '\n') { Flush(); tokens.Add("\n"); }
   else if (c == '{' || c == '}') { Flush(); tokens.Add(c.ToString()); }
   else if (char.IsWhiteSpace(c)) Flush();
   else word.Append(c);
  }
  Flush(); return tokens;
 }
}
}
