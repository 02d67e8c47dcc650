using UnityEngine;
namespace Wish.Lash{/// <summary>
/// On the character-select display: each time it is shown, one menu voice line plays.
/// </summary>
public sealed class LashMenuVoice:MonoBehaviour{void OnEnable(){LashAudio.Play(gameObject,"lash_menu_select_",.85f*LashPlugin.VoiceVolume.Value);}}}
