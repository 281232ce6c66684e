/*
 * Hides the on-screen keyboard; when one is visible but no handle is held, it opens one to get a
 * handle and then sets it inactive.
 */
using UnityEngine;

public class TouchKeyboardEx : MonoBehaviour
{
    TouchScreenKeyboard m_KeyBoard;//申明一个键盘对象
    private string m_InputText = string.Empty;

    public void HideKeyboard()
    {
        if (m_KeyBoard == null && TouchScreenKeyboard.visible)//判断键盘为空 且键盘可见
        {
            m_KeyBoard = TouchScreenKeyboard.Open(m_InputText, TouchScreenKeyboardType.Default);//屏幕键盘类型：string str, iOS.Keyboard.Type keyboardType
        }

        if (m_KeyBoard != null)
        {
            m_KeyBoard.active = false;
        }
    }
}
