/*
 * Adds a saved lock to a VButton that is opened by watching an ad or by paying coins. On enable it
 * reads the price from Setting, derives numLock from the price and the saved lock flag, and
 * redraws the lock and coin marks whenever numLock changes. Clicks on a locked button open a popup
 * whose accepted result unlocks it; clicks on an unlocked one are published on onClickLockButton.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

public class VButtonLock : VButton
{
	public static Subject<VButtonLock> onClickLockButton = new Subject<VButtonLock>();

	[Header("Закрытая кнопка")]
	[Header("Объекты")]
	public Image lockImage;
	public GameObject coinObj;
	public Text costText;

	[Header("Настройки")]
	public bool isScene = false; // Переходная кнопка
	[Tooltip("0-Открыто -1-Закрыто рекламой 2-Закрыто монетой")]
	public int cost = -1;
	public int typeButton = 0;

	[HideInInspector] public IntReactiveProperty numLock = new IntReactiveProperty(1); // 0-open 1-lockAds 2-lockCoin

	/// <summary>
	/// Declares its own OnEnable, so it calls SetOnEnable from VButton explicitly.
	/// </summary>
	void OnEnable()
	{
		SetOnEnable();
		cost = Setting.Inst.GetCostValue( nameObject, id );

		// Subscribed before numLock is set, so SetView runs for the current value and again for
		// the computed one. A locked item with cost 50 gives 2 (coin), with cost -1 gives 1 (ad);
		// cost 0 or no saved lock gives 0.
		numLock.TakeUntilDisable(gameObject)
			.Subscribe( x => {
				SetView();
			} );

		// Есич есть сохранение
		numLock.Value = (cost != 0) && Setting.Inst.GetSaveLockValue( nameObject + id ) ? (cost > 0 ? 2 : 1) : 0;

		VButton.onClick
			.TakeUntilDisable( gameObject )
			.Where( x => x.nameObject == nameObject && x.id == id )
			.Subscribe( __ => {				
				if (Setting.Inst.GetSaveLockValue( nameObject + id )) { // Open buyButton
					if (typeButton == 0) {
						// A cost of -1 unlocks by ad; a cost the player can afford asks the player
						// to confirm payment.
						if (cost == -1) { // Way Ads
							VAdsPopup.Init( 3 );

							VAdsPopup.eventOk.Take(1).Subscribe( _ => {
								Setting.Inst.OnLockSaveItem( nameObject + id, false );
								numLock.Value = 0;
							} )
								.AddTo( VAdsPopup.disPopup );
						} else {
							if (Setting.Inst.COIN.Value >= cost) { // покупка есть монеты
								VAdsPopup.Init( 2, cost: cost );

								VAdsPopup.eventOk.Take(1).Subscribe( _ => {
									Setting.Inst.COIN.Value -= cost;

									Setting.Inst.OnLockSaveItem( nameObject + id, false );
									numLock.Value = 0;
								} )
									.AddTo( VAdsPopup.disPopup );
							} else { // покупка за реламу
								// With too few coins, the popup offers db.coinForAds coins for an
								// ad; accepting adds and saves them but leaves the button locked.
								VAdsPopup.Init( 1, Setting.Inst.db.coinForAds, cost, Setting.Inst.COIN.Value );

								VAdsPopup.eventOk.Take(1).Subscribe( _ => {
									Setting.Inst.COIN.Value += Setting.Inst.db.coinForAds;

									Setting.Inst.SaveProgress();
								} )
									.AddTo( VAdsPopup.disPopup );
							}
						}
					}
				} else { // Look
					onClickLockButton.OnNext( this );
				}
			} );
	}

	/// <summary>
	/// Only typeButton 0 shows marks: the lock image for ad locks (1) and the coin object for coin
	/// locks (2).
	/// </summary>
	public void SetView()
	{
		if (typeButton == 0) {
			if (lockImage != null) {
				lockImage.gameObject.SetActive( numLock.Value == 1 );
			}

			if (coinObj != null) {
				coinObj.gameObject.SetActive( numLock.Value == 2 );
			}

			if (costText != null) {
				costText.text = cost.ToString();
			}
		}
	}
}
