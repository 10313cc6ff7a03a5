/*
 * Runs a seven-slot daily login bonus and keeps its state in PlayerPrefs as comma-separated
 * strings of seven entries: which days are open, the money shown on each, and which are claimed.
 * DailyBonus first calls DayCheck, which reloads those strings and compares the saved play date
 * with now. If the Reward flag is still 0, DailyBonus then opens today's slot, worth 50 per streak
 * day, and animates its amount. Claim uses the amount read by DayCalimButton and the slot index
 * set by DayClaimId, so both must run before it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class DailyBonusScript : MonoBehaviour {

	/// <summary>
	/// Streak length in consecutive days. Unlike WeekDayCounter it is not wrapped after seven, so
	/// it keeps raising the bonus.
	/// </summary>
	public static int TotalDayCounter;
	/// <summary>
	/// 1-based position in the seven-day row; slot WeekDayCounter - 1 is today's.
	/// </summary>
	public int WeekDayCounter;
	public int RewardMoney;

	public GameObject DailyBonusMenu;
	public GameObject DailyBonusErrorMenu;
	public GameObject DayClaimMenu;
	public int DailyBonusMoney;
	public Text[] DailyBonusMoneyText;
	public int ClaimValue;
	public Image[] Days;
	public string[] DailyBonusMoneyValue;
	public int Id;
	public Color G;
	public Color W;
	public string ClaimManage;
	public string BonusValue;
	public string ClaimButton;
	public string[] DailyBonusManager;
	public string[] DailyClaimB;
	public int FirstBonus;
	public int assignvalue;

	void Start(){
		WeekDayCounter = PlayerPrefs.GetInt ("WeekDayCounter");
		TotalDayCounter = PlayerPrefs.GetInt ("TotalDayCounter");
		ClaimManage = PlayerPrefs.GetString ("ClaimManage");
		BonusValue = PlayerPrefs.GetString ("ClaimMoneyManage");
		ClaimButton = PlayerPrefs.GetString ("DailyBonusClaim");
		FirstBonus = PlayerPrefs.GetInt ("FirstBonus");
		DailyBonusManager = ClaimManage.Split(new char[] {','});
		DailyBonusMoneyValue = BonusValue.Split(new char[] {','});
		DailyClaimB = ClaimButton.Split(new char[]{','});
	}

	public void DayCheck(){
		string oldDate = PlayerPrefs.GetString ("PlayDate");
		// ts.Days counts whole days only, so a value of 1 means a gap of at least 24 but under 48
		// hours.
		DateTime OldDateVal = Convert.ToDateTime(oldDate); 
		DateTime NewDateVal = DateTime.Now;
		TimeSpan ts = NewDateVal.Subtract(OldDateVal);

		ClaimManage = PlayerPrefs.GetString ("ClaimManage");
		BonusValue = PlayerPrefs.GetString ("ClaimMoneyManage");
		ClaimButton = PlayerPrefs.GetString ("DailyBonusClaim");
		DailyBonusManager = ClaimManage.Split(new char[] {','});
		DailyBonusMoneyValue = BonusValue.Split(new char[] {','});
		DailyClaimB = ClaimButton.Split(new char[]{','});

		if (ts.Days == 1) {
			PlayerPrefs.SetInt ("Reward",0);
			TotalDayCounter++;
			PlayerPrefs.SetInt ("TotalDayCounter", TotalDayCounter);
			WeekDayCounter++;
		} else if (ts.Days > 1 || FirstBonus == 1) {
			PlayerPrefs.SetInt ("Reward",0);
			DailyBonusMoney = 0;
			TotalDayCounter = 1; 
			WeekDayCounter = 1;
			PlayerPrefs.SetInt ("TotalDayCounter" , TotalDayCounter);
			PlayerPrefs.SetInt ("WeekDayCounter" , WeekDayCounter);

			ClaimManage = 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0;
			PlayerPrefs.SetString ("ClaimManage",ClaimManage);
			BonusValue = 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0;
			PlayerPrefs.SetString ("ClaimMoneyManage",BonusValue);
			ClaimButton = 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0;
			PlayerPrefs.SetString ("DailyBonusClaim",ClaimButton);
			
			for(int i=0; i<Days.Length; i++){
				DailyBonusMoneyText [i].text = "00";
				Days [i].GetComponent<Image> ().color = W;
				Days [i].GetComponent<Button> ().interactable = false;
				DailyBonusManager[i] = "0";
				DailyBonusMoneyValue [i] = "0";
				DailyClaimB [i] = "0";
				DailyBonusMoneyText[i].text = "00";
				
			}
			FirstBonus = 0;
			PlayerPrefs.SetInt("FirstBonus", FirstBonus);

		} 

		// Repaints each slot from the stored flags: closed slots are white and disabled, open ones
		// are green and clickable with their amount. A claimed flag then overrides this to green
		// but not clickable.
		for(int i=0; i<DailyBonusManager.Length; i++){

			//Day Closed
			if(DailyBonusManager[i]=="0"){
				
				Days[i].GetComponent<Button>().interactable = false;
				Days[i].GetComponent<Image>().color = W;
			}
			//Day Open
			else if(DailyBonusManager[i]=="1"){
				Days[i].GetComponent<Button>().interactable = true;
				Days[i].GetComponent<Image>().color  = G;
				DailyBonusMoneyText[i].text = DailyBonusMoneyValue[i];
			}

			//Claimed Days
			if(DailyClaimB[i]=="1"){
				Days[i].GetComponent<Button>().interactable = false;
				Days[i].GetComponent<Image>().color  = G;
				DailyBonusMoneyText[i].text = DailyBonusMoneyValue[i];
			}
		}

	}

	public void GetDailyBonus(){
		DailyBonus ();
	}

	public void DailyBonus(){
		DayCheck ();
		MainMenuManager.MMInstance.MenuOpenAS.Play ();
		// Reward 0 means today's bonus has not been granted. Setting it to 1 and saving the date
		// here makes the next DayCheck measure from now.
		if (PlayerPrefs.GetInt ("Reward") == 0) {
			PlayerPrefs.SetInt ("Reward",1);
			PlayerPrefs.SetString ("PlayDate", DateTime.Now.ToString ());
			DailyBonusMenu.SetActive (true);
			// For example, a 3-day streak gives 3 * 50 = 150.
			DailyBonusMoney = TotalDayCounter * 50;

			// Reaching an eighth day starts a new week: the counter goes back to 1 and all seven
			// slots are cleared before day 1 is opened.
			if(WeekDayCounter %8 == 0){
				WeekDayCounter = 1;
				PlayerPrefs.SetInt ("WeekDayCounter" , WeekDayCounter);

				ClaimManage = 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0;
				PlayerPrefs.SetString ("ClaimManage",ClaimManage);
				BonusValue = 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0;
				PlayerPrefs.SetString ("ClaimMoneyManage",BonusValue);
				ClaimButton = 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0;
				PlayerPrefs.SetString ("DailyBonusClaim",ClaimButton);

				for(int i=0; i<DailyBonusMoneyText.Length; i++){
					DailyBonusMoneyText [i].text = "00";
					DailyBonusMoneyValue [i] = "0";
					Days [i].GetComponent<Image> ().color = W;
					Days [i].GetComponent<Button> ().interactable = false;
				}

			}


			if (WeekDayCounter > 0) {

				// Keeps the counter within 1..7, since a multiple of 8 was already turned into 1
				// above.
				WeekDayCounter = WeekDayCounter%8;
				PlayerPrefs.SetInt ("WeekDayCounter" , WeekDayCounter);
				string[] newValue = ClaimManage.Split(new char[] {','});
				for(int i=0; i<newValue.Length; i++){
					// Marks every slot up to today as open, so earlier days stay open too.
					if(i<WeekDayCounter){
						newValue[i] = "1";
					}
				}
				ClaimManage = newValue[0]+","+newValue[1]+","+newValue[2]+","+newValue[3]+","+newValue[4]+","+newValue[5]+","+newValue[6];

				PlayerPrefs.SetString ("ClaimManage", ClaimManage);
				Days [WeekDayCounter - 1].GetComponent<Image> ().color = G;
				Days [WeekDayCounter - 1].GetComponent<Button> ().interactable = true;
				// Only today's slot receives the new amount; earlier slots keep their stored
				// amounts.
				DailyBonusMoneyValue [WeekDayCounter - 1] = DailyBonusMoney.ToString();
				BonusValue = DailyBonusMoneyValue[0]+","+DailyBonusMoneyValue[1]+","+DailyBonusMoneyValue[2]+","+DailyBonusMoneyValue[3]+","+DailyBonusMoneyValue[4]+","+DailyBonusMoneyValue[5]+","+DailyBonusMoneyValue[6];
				PlayerPrefs.SetString ("ClaimMoneyManage",BonusValue);
			}



			
			// Counts the shown amount up from zero by one every 0.01 s; AssignText stops this and
			// pauses time when it reaches the bonus.
			assignvalue = 0;
			InvokeRepeating("AssignText",0,.01f);
		}
		else{
			DailyBonusMenu.SetActive(true);
			// Bonus already granted: the menu just opens, and time stays paused until
			// DailyBonusClose sets it back to 1.
			Time.timeScale = 0;
		}



	}

	public void AssignText(){
		assignvalue++;
		// Writes into today's slot. The counter stops only on an exact match with DailyBonusMoney.
		DailyBonusMoneyText[WeekDayCounter-1].text = assignvalue.ToString();
		if(assignvalue == DailyBonusMoney){
			CancelInvoke();
			Time.timeScale = 0;
		}
	}
	public void DayCalimButton(Text ClaimText){
		// The amount is parsed from the slot's displayed text, so that text must hold a whole
		// number.
		ClaimValue = int.Parse(ClaimText.text);
		DayClaimMenu.SetActive (true);
	}

	public void DayClaimId(int id){
		Id = id;
	}

	public void Claim(){
		
		// Adds ClaimValue to the main menu's money and saves it, then sets the claim flag of slot
		// Id in the seven-entry string.
		PlayerPrefs.SetInt ("Reward", 1);
		MainMenuManager.MMInstance.Money = MainMenuManager.MMInstance.Money + ClaimValue;
		MainMenuManager.MMInstance.MoneyText.text = MainMenuManager.MMInstance.Money.ToString ();
		PlayerPrefs.SetInt ("Money", MainMenuManager.MMInstance.Money);
		string[] claimed = ClaimButton.Split(new char[] {','});
		for (int i = 0; i < claimed.Length; i++) {
			if (i == Id) {
				claimed [Id] = "1";
				Days [Id].GetComponent<Button> ().interactable = false;
			}
		}
		// Rejoins exactly seven entries, the fixed slot count all the stored strings use.
		ClaimButton = claimed [0] + "," + claimed [1] + "," + claimed [2] + "," + claimed [3] + "," + claimed [4] + "," + claimed [5] + "," + claimed [6];
		PlayerPrefs.SetString ("DailyBonusClaim", ClaimButton);
		DayClaimMenu.SetActive (false);
	}

	public void DailyBonusClose(){
		MainMenuManager.MMInstance.MenuCloseAS.Play ();
		DailyBonusMenu.SetActive (false);
		DailyBonusErrorMenu.SetActive (false);
		// Undoes the pause set by AssignText or by the already-granted branch.
		Time.timeScale = 1;
	}
}
