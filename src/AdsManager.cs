/*
 * Wraps the Google Mobile Ads rewarded-video singleton. Start initializes the SDK, subscribes the
 * handlers and loads the first ad, and each close starts the next load. Two flags, set from ad
 * callbacks, record whether the ad closed and whether a reward was granted. Update raises the
 * reward event once both are set, then clears them.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour {

	public static AdsManager Instance;									//!< 싱글톤

	/// <summary>
	/// Static, so it counts every instance's Awake; index 0 marks the first one.
	/// </summary>
	private static int COUNT = 0;
	int index;
	private float deltaTime = 0.0f;
	private static string outputMessage = string.Empty;
	public static string OutputMessage
	{
		set
		{ 
			outputMessage = value; 
		}
	}

	private RewardBasedVideoAd rewardBasedVideo;

	private bool isClosed = false;
	private bool isDone = false;

	void Awake()
	{
		index = COUNT++;
		// Only the first instance assigns Instance and resets the flags.
		if(index != 0)return;

		Instance = this;

		isClosed = false;
		isDone = false;
	}

	public void Start()
	{
		string appId = "YOUR_ADMOB_APP_ID";

		MobileAds.SetiOSAppPauseOnBackground(true);

		// Initialize the Google Mobile Ads SDK.
		MobileAds.Initialize(appId);
		
		// Get singleton reward based video ad reference.
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;
		
		// RewardBasedVideoAd is a singleton, so handlers should only be registered once.
		this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
		this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
		this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
		this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
		this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
		this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
		this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

		this.RequestRewardBasedVideo();
	}

	public void Update()
	{
		// Smoothed frame time: each frame moves 10% toward the current delta, e.g. 0.02 with a
		// 0.03 frame becomes 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

		// The reward event fires here only after both the close and the reward callbacks have run,
		// in either order.
		if (isClosed == true && isDone == true)
		{
			isDone = false;
			isClosed = false;

			EventManager.TriggerEvent(MyEvent.AdsReward);

			// 보상 함수 호출
		}
	}

	public void RequestRewardBasedVideo()
	{
		string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

		AdRequest request = new AdRequest.Builder().Build();
		this.rewardBasedVideo.LoadAd(request, adUnitId);
	}

	public bool isLoaded()
	{
		return rewardBasedVideo.IsLoaded();
	}

	public void ShowRewardBasedVideo()
	{
		if (this.rewardBasedVideo.IsLoaded())
		{
			// Cleared before showing so flags left from an earlier ad cannot pay out a reward.
			isClosed = false;
			isDone = false;
			this.rewardBasedVideo.Show();
		}
		else
		{
			// 광고 로딩 실패
		}
	}

	#region RewardBasedVideo callback handlers
	
	//비디오 로드 완료 핸들러
	public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
	{
    }

	//비디오 로드 실패
	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
    }

	//비디오 광고 열리는 시점
	public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
	{
    }

	//비디오 광고 출력 시작 되는 시점
	public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
	{
		isClosed = false;
		isDone = false;
		GameManager.Instance.TempMute(true);
	}

	//비디오 광고 닫히는 시점
	public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
	{
		GameManager.Instance.TempMute(false);
		// Starts loading the next ad right away; isLoaded stays false until that load completes.
		RequestRewardBasedVideo();

		isClosed = true;

		// No reward has arrived yet, so the loading-off event fires instead of the reward event.
		if (isClosed == true && isDone == false)
		{
			EventManager.TriggerEvent(MyEvent.LoadingOff);
			//광고 안끝까지 본 경우
		}
	}

	//보상 콜백 함수
	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		// Only sets the flag; Update delivers the reward once isClosed is also true.
		isDone = true;
		Debug.Log("////////////////리워드 완료////////////////");

    }

	public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
	{
    }

	#endregion
}
