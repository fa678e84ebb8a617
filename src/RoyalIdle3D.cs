/*
 * Bobs local height and sways yaw around the pose captured in Start, driven by unscaled time.
 */
using UnityEngine;
/// <summary>
/// Phase is the absolute value of instance ID mod 97 times 0.071, so it runs from 0 to 6.816
/// radians.
/// </summary>
public sealed class RoyalIdle3D:MonoBehaviour{public float Bob=.075f,Spin=8f;Vector3 baseLocal;float phase,baseY;void Start(){baseLocal=transform.localPosition;baseY=transform.localEulerAngles.y;phase=Mathf.Abs(GetInstanceID()%97)*.071f;}void Update(){float t=Time.unscaledTime;var p=baseLocal;p.y+=Mathf.Sin(t*1.7f+phase)*Bob;transform.localPosition=p;var e=transform.localEulerAngles;e.y=baseY+Mathf.Sin(t*.62f+phase)*Spin;transform.localEulerAngles=e;}}
