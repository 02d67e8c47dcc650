/*
 * Puts the flog skill icon and an ammo counter into the HUD's skill row and moves the existing
 * slots to make room. LateUpdate retries Create every quarter second until the icon exists, then
 * refreshes visibility and text. Arrange runs both there and from Canvas.willRenderCanvases, so
 * the layout is applied again just before drawing. Restore returns slot positions and layout-group
 * states when the option is off, or when the component is disabled or destroyed.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Reflection;using R2API;using RoR2;using RoR2.UI;using TMPro;using UnityEngine;using UnityEngine.UI;
namespace Wish.Lash{[DefaultExecutionOrder(250)]public sealed partial class LashSkillHud:MonoBehaviour{
/// <summary>
/// roots holds four existing slots, and originalPositions matches it by index. groups pairs with
/// groupEnabled, and auxiliary with auxiliaryOriginal. Row coordinates live in common's local
/// space.
/// </summary>
LashController controller;HUD hud;SkillIcon icon;Transform common;RectTransform[] roots;RectTransform flogRoot;Vector3[] originalPositions;LayoutGroup[] groups;bool[] groupEnabled;TextMeshProUGUI ammo;float nextCreate,spacing,right,rowY,rowZ,maxHeight;bool arranged;RectTransform[] auxiliary;Vector3[] auxiliaryOriginal;
internal void Bind(LashController owner,HUD target){controller=owner;hud=target;}
void OnEnable(){Canvas.willRenderCanvases+=Arrange;}
void OnDisable(){Canvas.willRenderCanvases-=Arrange;Restore();}
/// <summary>
/// The component destroys itself once the HUD stops following the controller's body. The label
/// reads "Reloading" or, for example, "17 / 29".
/// </summary>
void LateUpdate(){if(!controller||!hud||hud.targetBodyObject!=controller.gameObject){Destroy(this);return;}if(!icon&&Time.unscaledTime>=nextCreate){nextCreate=Time.unscaledTime+.25f;Create();}if(!icon)return;icon.targetSkill=controller.Flog;icon.gameObject.SetActive(LashPlugin.ExtraHud.Value);flogRoot.gameObject.SetActive(LashPlugin.ExtraHud.Value);ammo.gameObject.SetActive(LashPlugin.ExtraHud.Value);ammo.text=controller.Reloading?"Reloading":controller.Ammo+" / 29";Arrange();}
/// <summary>
/// Refresh is looked up by reflection whatever its access level; if it is not found, the call does
/// nothing.
/// </summary>
static void RefreshBinding(InputBindingDisplayController binding){typeof(InputBindingDisplayController).GetMethod("Refresh",BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic)?.Invoke(binding,null);}
/// <summary>
/// Returns the lowest ancestor of a, or a itself, that is b or contains b, and null if there is
/// none.
/// </summary>
static Transform Common(Transform a,Transform b){for(Transform p=a;p;p=p.parent)if(b==p||b.IsChildOf(p))return p;return null;}
/// <summary>
/// Climbs to the ancestor that is a direct child of parent. If child is not under parent, it stops
/// at the top, and the cast can give null.
/// </summary>
static RectTransform SlotRoot(Transform child,Transform parent){while(child.parent&&child.parent!=parent)child=child.parent;return child as RectTransform;}
bool Protected(Transform root){return hud.skillIcons.Any(s=>s&&(s.transform==root||s.transform.IsChildOf(root)))||(icon&&(icon.transform==root||icon.transform.IsChildOf(root)))||(hud.equipmentIcons!=null&&hud.equipmentIcons.Any(e=>e&&(e.transform==root||e.transform.IsChildOf(root))));}
/// <summary>
/// Binding prompts qualify by action name and by position: between 2.5 and 8 spacings left of the
/// right edge and within 2 spacings of the row. With spacing 80 and right 0, that is x between -640
/// and -200. Each candidate climbs to its highest HUD ancestor that stops below the main container
/// and contains no protected icon.
/// </summary>
void FindAuxiliary(){var candidates=new List<Transform>();if(hud.keyItemIcon)candidates.Add(hud.keyItemIcon.transform);if(hud.sprintIcon)candidates.Add(hud.sprintIcon.transform);foreach(var binding in hud.GetComponentsInChildren<InputBindingDisplayController>(true)){string name=binding.actionName??"";if(!new[]{"Inspect","Info","Score","Sprint","KeyItem","Menu","Pause"}.Any(word=>name.IndexOf(word,StringComparison.OrdinalIgnoreCase)>=0))continue;var p=common.InverseTransformPoint(binding.transform.position);if(p.x<right-2.5f*spacing&&p.x>right-8*spacing&&Mathf.Abs(p.y-rowY)<2*spacing)candidates.Add(binding.transform);}var roots=new List<RectTransform>();foreach(var item in candidates){if(!item||Protected(item))continue;Transform t=item;while(t.parent&&t.parent!=hud.mainContainer.transform&&t.parent.IsChildOf(hud.transform)&&!Protected(t.parent))t=t.parent;RectTransform r=t as RectTransform;if(r&&!roots.Contains(r))roots.Add(r);}
// Nested roots are dropped so that nothing is shifted twice.
auxiliary=roots.Where(r=>!roots.Any(other=>other!=r&&r.IsChildOf(other))).ToArray();auxiliaryOriginal=auxiliary.Select(r=>r.localPosition).ToArray();}
/// <summary>
/// Layout groups are switched off, or they would move the slots back.
/// </summary>
void Arrange(){if(!icon||!common||roots==null)return;if(!LashPlugin.ExtraHud.Value){Restore();return;}for(int i=0;i<groups.Length;i++)if(groups[i])groups[i].enabled=false;
// The flog slot goes in the middle of the row. With spacing 80 and right 400, the slots sit at 80,
// 160, flog 240, 320 and 400. The ammo label sits above the first slot, raised by half the tallest
// height plus 16. Auxiliary items shift one spacing left, converted into each parent's space.
arranged=true;Center(roots[0],right-4*spacing,rowY);Center(roots[1],right-3*spacing,rowY);Center(flogRoot,right-2*spacing,rowY);Center(roots[2],right-spacing,rowY);Center(roots[3],right,rowY);Center(ammo.rectTransform,right-4*spacing,rowY+maxHeight*.5f+16f);if(auxiliary!=null){for(int i=0;i<auxiliary.Length;i++)if(auxiliary[i])auxiliary[i].localPosition=auxiliaryOriginal[i]+auxiliary[i].parent.InverseTransformVector(common.TransformVector(Vector3.left*spacing));}}
/// <summary>
/// Aligns the centre of the rect, not its pivot, to the target point.
/// </summary>
void Center(RectTransform rect,float x,float y){var pivot=rect.rect.center;rect.position=common.TransformPoint(new Vector3(x,y,rowZ))-rect.TransformVector(new Vector3(pivot.x,pivot.y,0));}
TextMeshProUGUI Label(string name,Transform parent,Vector2 offset,float width,float size){var go=new GameObject(name,typeof(RectTransform));go.transform.SetParent(parent,false);var rt=go.GetComponent<RectTransform>();rt.anchorMin=rt.anchorMax=new Vector2(.5f,.5f);rt.sizeDelta=new Vector2(width,22);rt.anchoredPosition=offset;var text=go.AddComponent<TextMeshProUGUI>();if(icon&&icon.cooldownText)text.font=icon.cooldownText.font;text.fontSize=size;text.alignment=TextAlignmentOptions.Center;text.color=Color.white;text.raycastTarget=false;go.AddComponent<LayoutElement>().ignoreLayout=true;return text;}
/// <summary>
/// Does nothing unless Arrange has run since the last restore.
/// </summary>
void Restore(){if(!arranged)return;arranged=false;if(auxiliary!=null)for(int i=0;i<auxiliary.Length;i++)if(auxiliary[i])auxiliary[i].localPosition=auxiliaryOriginal[i];for(int i=0;i<roots.Length;i++)if(roots[i])roots[i].localPosition=originalPositions[i];for(int i=0;i<groups.Length;i++)if(groups[i])groups[i].enabled=groupEnabled[i];}
/// <summary>
/// Besides restoring the layout, this removes the flog slot and ammo label that the component
/// added.
/// </summary>
void OnDestroy(){Canvas.willRenderCanvases-=Arrange;Restore();if(flogRoot)Destroy(flogRoot.gameObject);if(ammo)Destroy(ammo.gameObject);}
}}
