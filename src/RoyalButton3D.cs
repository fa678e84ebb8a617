/*
 * Gives a UI element a pressed look: pointer down shrinks it to 96.5% scale, drops it 5 units and
 * darkens its Image. Pointer up or exit restores the values captured in Awake.
 */
using UnityEngine;using UnityEngine.EventSystems;using UnityEngine.UI;
/// <summary>
/// Multiplying the Color by 0.88 also scales its alpha. Restore overwrites any scale, position or
/// color set after Awake.
/// </summary>
public sealed class RoyalButton3D:MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler{Vector3 normalScale;RectTransform face;Vector2 normalPos;Image glow;Color normalColor;void Awake(){normalScale=transform.localScale;face=transform as RectTransform;if(face!=null)normalPos=face.anchoredPosition;glow=GetComponent<Image>();if(glow!=null)normalColor=glow.color;}public void OnPointerDown(PointerEventData eventData){transform.localScale=normalScale*.965f;if(face!=null)face.anchoredPosition=normalPos+new Vector2(0,-5);if(glow!=null)glow.color=glow.color*.88f;}public void OnPointerUp(PointerEventData eventData){Restore();}public void OnPointerExit(PointerEventData eventData){Restore();}void Restore(){transform.localScale=normalScale;if(face!=null)face.anchoredPosition=normalPos;if(glow!=null)glow.color=normalColor;}}
