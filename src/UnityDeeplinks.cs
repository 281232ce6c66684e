/*
 * Keeps one deep-link receiver alive across scenes and stores the part of each incoming link left
 * after its known prefixes in deepVal.
 */
using UnityEngine;

public class UnityDeeplinks : MonoBehaviour
{
    public string deepVal = string.Empty;
    private static UnityDeeplinks instanceRef;
    private static bool criado;
    private void Start(){
         // A later copy is destroyed at once, so only the first instance keeps receiving links.
         if (instanceRef != this)
            {
             if(instanceRef == null){
               instanceRef = this;
               DontDestroyOnLoad(this.gameObject);
             }
             else {
               DestroyImmediate(this.gameObject);
             }
              criado = true;
            }

    }
    public void onDeeplink(string deeplink) {
          string novo = deeplink.Replace("http://rhythm-app.example/mobile/link/",string.Empty);
          novo = novo.Replace("https://rhythm-app.example/mobile/link/",string.Empty);
          // Replace removes these prefixes anywhere in the string; a link with none of them is
          // stored whole.
          novo = novo.Replace("rhythmapp://",string.Empty);
          deepVal = novo;
    }
}
