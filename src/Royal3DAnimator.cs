/*
 * Every 0.6 unscaled seconds, adds direct children whose names start with "3D" and records their
 * world pose. Each frame, it sets each one to that pose plus a bob and a yaw sway.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Phase is the list size times 0.73, so the third item found gets 1.46 radians. Entries whose
/// Transform was destroyed are dropped while looping backwards.
/// </summary>
public sealed class Royal3DAnimator:MonoBehaviour{readonly List<Item> items=new List<Item>();sealed class Item{public Transform T;public Vector3 P;public Quaternion R;public float Phase;}float nextScan;void Update(){if(Time.unscaledTime>=nextScan){nextScan=Time.unscaledTime+.6f;Scan();}float t=Time.unscaledTime;for(int i=items.Count-1;i>=0;i--){Item it=items[i];if(it.T==null){items.RemoveAt(i);continue;}float bob=Mathf.Sin(t*1.35f+it.Phase)*.055f;float yaw=Mathf.Sin(t*.55f+it.Phase)*4.5f;it.T.position=it.P+Vector3.up*bob;it.T.rotation=it.R*Quaternion.Euler(0,yaw,0);}}void Scan(){foreach(Transform c in transform)if(c.name.StartsWith("3D")){bool found=false;for(int i=0;i<items.Count;i++)if(items[i].T==c){found=true;break;}if(!found)items.Add(new Item{T=c,P=c.position,R=c.rotation,Phase=items.Count*.73f});}}}
