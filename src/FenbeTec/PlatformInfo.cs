/*
 * Holds per-platform ad configuration that Unity serialization fills as strings. It covers
 * identifiers, mediation priorities, ad unit codes, and image and target URLs for manually served
 * banners and interstitials. Numeric properties parse their string on every read rather than
 * caching the result, so bad data surfaces only when a property is accessed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FyberPlugin;

namespace FenbeTec{
	/// <summary>
	/// Serializable plus private SerializeField fields lets Unity populate the data while callers
	/// only get read-only properties.
	/// </summary>
	[Serializable]
	public class PlatformInfo {
	   
	    [SerializeField] private string idAdsPlatform;
	    /// <summary>
	    /// int.Parse throws if the stored text is null, empty or not a whole number.
	    /// </summary>
	    public int IdAdsPlatform { get { return int.Parse (idAdsPlatform); } }

	    [SerializeField] private string name;
	    public string Name { get { return name; } }

	    //SDK data

		[SerializeField] private string android_banner_priority;
		[SerializeField] private string android_interstitial_priority;
		[SerializeField] private string android_video_priority;
	    /// <summary>
	    /// Codes are returned exactly as stored, without trimming or validation.
	    /// </summary>
	    [SerializeField] private string android_banner_code;
	    [SerializeField] private string android_interstitial_code;
	    [SerializeField] private string android_video_code;
	    [SerializeField] private string android_native_code;
	    [SerializeField] private string android_app_code;
	    public string AppCode { get { return android_app_code; } }


	    /// <summary>
	    /// Parsed on each read like IdAdsPlatform, so an unparsable priority throws at the call
	    /// site rather than at load time.
	    /// </summary>
	    public int VideoPriority { get { return int.Parse (android_video_priority); } }
	    public int InterstitialPriority { get { return int.Parse (android_interstitial_priority); } }
	    public int BannerPriority { get { return int.Parse (android_banner_priority); } }

	    public string VideoCode { get { return android_video_code; }}
	    public string InterstitialCode { get { return android_interstitial_code; }}
	    public string BannerCode { get { return android_banner_code; }}

        //Manual Data
        [SerializeField] private string banner_img_url_android;
        [SerializeField] private string banner_target_url_android;
        /// <summary>
        /// The URLs are passed through unchecked, so an empty or malformed value reaches whatever
        /// consumes them.
        /// </summary>
        public string BannerImageUrl { get { return banner_img_url_android; } }
        public string BannerTargetUrl { get { return banner_target_url_android; } }

        [SerializeField] private string interstitial_img_url_android;
        [SerializeField] private string interstitial_target_url_android;
        public string InterstitialImageUrl { get { return interstitial_img_url_android; } }
        public string InterstitialTargetUrl { get { return interstitial_target_url_android; } }

        /// <summary>
        /// iOS counterparts of the Android SDK and manual fields, stored in the same string form.
        /// </summary>
        [SerializeField] private string ios_banner_priority;
        [SerializeField] private string ios_interstitial_priority;
        [SerializeField] private string ios_video_priority;
        [SerializeField] private string ios_banner_code;
        [SerializeField] private string ios_interstitial_code;
        [SerializeField] private string ios_video_code;
        [SerializeField] private string ios_native_code;
        [SerializeField] private string ios_app_code;

        //Manual Data
        [SerializeField] private string banner_img_url_ios;
        [SerializeField] private string banner_target_url_ios;
        [SerializeField] private string interstitial_img_url_ios;
        [SerializeField] private string interstitial_target_url_ios;
        
    }
}
