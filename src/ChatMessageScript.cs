/*
 * Sets the assigned chat scrollbar's value to zero once, when this object starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMessageScript : MonoBehaviour
{
   
     [SerializeField]private Scrollbar ChatScroll;
    private void Start() 
    {
        ChatScroll.value = 0;
    }
}
