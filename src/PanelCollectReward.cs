using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily chest: gives its currency and shows how much.
/// </summary>
public class PanelCollectReward : MonoBehaviour
{
    public int reward = 500;
    public Text textReward;

    public void InitializeWithReward()
    {
        UserManager.AddCurrency(reward);
        UserManager.SaveUserLocalData();
        textReward.text = Utils.GetIntFormated(reward);
        gameObject.SetActive(true);
        if (MenuUIController._main != null)
        {
            MenuUIController._main.UpdateUserInfo();
        }
    }
}
