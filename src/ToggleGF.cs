/*
 * Each time the Toggle's value changes, the checkOn mark's anchored x position is negated, so the
 * mark alternates between two mirrored spots.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleGF : MonoBehaviour {

    /*
     * 
     * 用于脚本获取Toggle组件，进而设置对号icon显示和隐藏
     * 
     */

    private Toggle toggle;




    // 对号
    public GameObject checkOn;



    void Start()
    {
        // 获取Toggle组件
        toggle = GetComponent<Toggle>();

        toggle.onValueChanged.AddListener(UiHandler);
    }


    /// <summary>
    /// 调节CheckIcon正负
    /// </summary>
    /// <param name="State">参数是IsOn或IsOff</param>
    void AdjustCkeckIconPos(bool State)
    {
        // Ignores State: x=30 becomes -30, then 30 again, so the starting placement must match the
        // toggle's starting value.
        checkOn.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(checkOn.GetComponent<RectTransform>().anchoredPosition3D.x * -1, checkOn.GetComponent<RectTransform>().anchoredPosition3D.y, checkOn.GetComponent<RectTransform>().anchoredPosition3D.z);
    }

    void UiHandler(bool isOn)
    {
        AdjustCkeckIconPos(toggle.isOn);
    }
}
