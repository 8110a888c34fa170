/*
 * Declares a number-setting component whose methods all have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

//伤害弹字条
namespace CSGUI
{
    public class CSGUICNNumberSpriteTextBar : MonoBehaviour
    {

        // Use this for initialization
        void Awake()
        {

        }

        private void SpawnSpriteText(string cnNumber)
        {
        }

        public void SetNumber(int number)
        {

        }
    }
}
