using System;
using System.Collections.Generic;

[Serializable]
public class GameConfig : RemoteConfig 
{	
	#region Base
	/// <summary>
	/// Defaults to an empty string rather than null, so serialized output and string use see ""
	/// until remote data fills it.
	/// </summary>
	public string appIdAndroid;
	public string lastCheck;
	public string contentUpdateTime;
	public int checkPerHour;
	public int countDieToRate;
	public int discountInHours;
	public int discountEndDayOfWeek;
	#endregion
	
	#region Game 
	public int starToUnlockNewStage;
	public int pointSaveDafault; // diem mac dinh
	public int[] pointSave; // diem chan delay => first = checkpoint where start
	public int[] pointStar; // diem qua man theo tung tinh huong
	public int[] coinOnStar; // moi mot star ban nhan duoc tuong ung voi mac do kho de
	public int[] cameraBehaviour; // chuyen dong camera = [lui, tien, dung]
	public float minPlayerSpeed; // toc do camera toi thieu
	public int[] minTimePerNoteLevel;
	public PointBonus[] pointBonus;
	public int unlockDefault; // -1 don vi tinh thoi gian (s); 1 - luon luon
	public int mapOffsetAppear;
	public int correctRoadRate;
	public int[] smallRoadRatePerStar;
	public float minDistanceForSmallRoad;
	public int[] jumpRatePerStar;
	#endregion
	
	#region ADMIN
	// tinh nang thay doi config boi admin
	public List<string> admin;
	
	/// <summary>
	/// Marked NonSerialized, so this is always false after deserialization until runtime code sets
	/// it.
	/// </summary>
	[NonSerialized]
	public bool showRemoveAdsButton;
	
	[NonSerialized]
	public bool showVIPButton;
	#endregion
	

	
	public GameConfig()
	{
		this.appIdAndroid = string.Empty;
		// A default DateTime formats as the minimum date, so any real check time compares as later
		// than this default.
		this.lastCheck = new DateTime().ToString();
		this.contentUpdateTime = "10/15/2018";
		this.checkPerHour = 12;
		this.countDieToRate = 20;
		this.discountInHours = 48;

		#region Game 
		this.starToUnlockNewStage = 2;
		this.pointSaveDafault = 30; // diem mac dinh
		// The three entries match pointStar and coinOnStar by index, so all three arrays must keep
		// the same length.
		this.pointSave = new int[3] // diem chan delay
		{ 
			0, 
			30, 
			60
		}; 				
		this.pointStar = new int[3] // diem qua man theo tung tinh huong
		{ 
			30, 
			60, 
			100
		}; 
		this.coinOnStar = new int[3]
		{ 
			10, 
			30, 
			50
		}; 
		// The values 0, 1 and 2 are the same camera motion codes the trailing comment lists; edit
		// them together.
		this.cameraBehaviour = new int[3] // chuyen dong camera [lui, tien, dung]
		{ 
			0, 
			1, 
			2 
		}; // 0 - giam dan (nhanh truoc cham sau), 1 - tang dan (cham truoc nhanh sau), 2 - deu
		this.minPlayerSpeed = 0.1f; // toc do camera toi thieu
		// Each level index selects one entry here, so the array needs at least as many entries as
		// there are levels in use.
		this.minTimePerNoteLevel = new int[]{ 50, 85, 100 };
		// Seeded with one default bonus so the array is never empty on a fresh config.
		this.pointBonus = new PointBonus[] { new PointBonus() };
		this.unlockDefault = 1;
		this.mapOffsetAppear = 20;
		this.correctRoadRate = 25;
		
		// One rate per star count; with these defaults, one star gives 10, two give 5 and three
		// give 2.
		this.smallRoadRatePerStar = new int[]{ 10, 5, 2 };
		this.minDistanceForSmallRoad = 30;
		this.jumpRatePerStar = new int[]{ 1, 1, 1};
		#endregion

		#region ADMIN
		// ng tham gia thay doi file remote config	
		this.admin = new List<string>() 
		{
			"admin01@mail.example",
			"admin02@mail.example",
			"admin03@mail.example",
			"admin04@mail.example",
			"admin05@mail.example",
			"admin06@mail.example",
			"admin07@mail.example",
			"admin08@mail.example",
			"admin09@mail.example",
			"admin10@mail.example",
			"admin11@mail.example",
			"admin12@mail.example",
			"admin13@mail.example",
			"admin14@mail.example",
			"admin15@mail.example",
			"admin16@mail.example",
			"admin17@mail.example"
		};
		
		

		#endregion
	}

}
