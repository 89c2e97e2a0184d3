/*
 * A Unity component whose private ClickGetFreeVIP opens EasyShopDialog on its VIP page.
 */
using UnityEngine;

public class GetFreeVIP : MonoBehaviour {

	private void ClickGetFreeVIP () {
		EasyShopDialog.Show(EasyShopType.VIP);
	}
}
