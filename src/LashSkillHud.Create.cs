using System.Collections.Generic;using System.Linq;using RoR2.UI;using UnityEngine;using UnityEngine.UI;
namespace Wish.Lash{public sealed partial class LashSkillHud{
/// <summary>
/// Builds Flog's slot as a copy of the special slot, saves what Restore puts back and measures the
/// row in common's space; icon is set only once all of that is in place.
/// </summary>
void Create(){var skills=hud.skillIcons;if(skills==null||skills.Length<4||skills.Take(4).Any(s=>!s))return;common=Common(skills[0].transform,skills[3].transform);if(!common)return;
 roots=skills.Take(4).Select(s=>SlotRoot(s.transform,common)).ToArray();if(roots.Any(r=>!r))return;originalPositions=roots.Select(r=>r.localPosition).ToArray();
 var found=new List<LayoutGroup>();foreach(var s in skills.Take(4))for(var t=s.transform.parent;t;t=t.parent){found.AddRange(t.GetComponents<LayoutGroup>());if(t==common)break;}groups=found.Distinct().ToArray();groupEnabled=groups.Select(g=>g.enabled).ToArray();
 // Centers and sizes of the slots' rects, in common's space.
 var centers=roots.Select(r=>common.InverseTransformPoint(r.TransformPoint(new Vector3(r.rect.center.x,r.rect.center.y,0)))).ToArray();var sizes=roots.Select(r=>common.InverseTransformVector(r.TransformVector(new Vector3(r.rect.width,r.rect.height,0)))).ToArray();
 right=centers.Max(c=>c.x);spacing=(right-centers.Min(c=>c.x))/3f;if(spacing<1f)spacing=sizes.Max(s=>Mathf.Abs(s.x))*1.1f;rowY=centers.Average(c=>c.y);rowZ=centers.Average(c=>c.z);maxHeight=sizes.Max(s=>Mathf.Abs(s.y));
 var clone=Instantiate(roots[3].gameObject,common,false);clone.name="LashFlogSlot";var skill=clone.GetComponentInChildren<SkillIcon>(true);if(!skill){Destroy(clone);return;}flogRoot=(RectTransform)clone.transform;
 var binding=clone.GetComponentInChildren<InputBindingDisplayController>(true);if(binding){binding.actionName="Interact";RefreshBinding(binding);}
 icon=skill;ammo=Label("LashAmmo",common,Vector2.zero,spacing*1.5f,18f);FindAuxiliary();}
}}
