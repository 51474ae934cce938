/*
 * Singleton that installs the SDK's global real-name and anti-addiction callbacks, which
 * TTADManager.Awake triggers through Instance. The success and failure callbacks only log, while
 * the anti-addiction callback quits once no play time remains.
 */
using UnityEngine;
using ByteDance.Union;

public class TTRealName : MonoBehaviour
{
    private static TTRealName instance;
    public static TTRealName Instance => instance;
    void Awake()
    {
        instance = this;
    }



    /// <summary>
    /// Assigns static SDK callbacks, so calling it again replaces the handlers rather than adding
    /// more.
    /// </summary>
    public void RealName()
    {
        LGAbsRealName.GlobalRealNameFailCallback = (int error, string errMsg) =>
        {
            Debug.Log($"RealName_RealNameVerified OnFail:{error},errMsg:{errMsg}");

        };

        LGAbsRealName.GlobalRealNameSuccessCallback = (bool isAdult) =>
        {
            Debug.Log("RealName_RealNameVerified onSuc isAdult:" + isAdult);

        };

        LGAbsRealName.GlobalAntiAddictionCallback = result =>
        {
            Debug.Log("实名认证返回");
            // Zero or negative remaining play time ends the app; Application.Quit has no effect in
            // the editor.
            if (result.CanPlayTime <= 0)
            {
                Application.Quit();
            }

        };
    }

}
