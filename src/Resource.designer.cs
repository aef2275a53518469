#pragma warning disable 1591

namespace TextVoiceG {
	public partial class Resource {
		public partial class Drawable {
			public const int menu_icon = 0x7f070000;

			static Drawable () {
				Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Drawable () {}
		}

		public partial class Id {
			public const int NextPage = 0x7f080000;
			public const int PreviousPage = 0x7f080001;
			public const int action_namespage = 0x7f080002;
			public const int adView = 0x7f080003;
			public const int addNewPDF = 0x7f080004;
			public const int appBar = 0x7f080005;
			public const int btnAddBook = 0x7f080006;
			public const int btnCancelPopup = 0x7f080007;
			public const int btnCancelRatePopup = 0x7f080008;
			public const int btnClearText = 0x7f080009;
			public const int btnDownload = 0x7f08000a;
			public const int btnGoToPlayStore = 0x7f08000b;
			public const int btnInstallPaidVersion = 0x7f08000c;
			public const int btnOkPopup = 0x7f08000d;
			public const int btnOkPopupRate = 0x7f08000e;
			public const int btnPopupMenu = 0x7f08000f;
			public const int btnRate = 0x7f080010;
			public const int btnRateApp = 0x7f080011;
			public const int btnSaveSettings = 0x7f080012;
			public const int btnSpeak = 0x7f080013;
			public const int cbDisabledPersonMode = 0x7f080014;
			public const int cbDoneRating = 0x7f080015;
			public const int cbDotToDot = 0x7f080016;
			public const int drawerLayout = 0x7f080017;
			public const int editWhatToSay = 0x7f080018;
			public const int go_to_page_toolbar = 0x7f080019;
			public const int homeScreenListView = 0x7f08001a;
			public const int home_frame = 0x7f08001b;
			public const int home_toolbar = 0x7f08001c;
			public const int homelayout = 0x7f08001d;
			public const int imgGoToPage = 0x7f08001e;
			public const int imgHome = 0x7f08001f;
			public const int imgItem = 0x7f080020;
			public const int lvBooks = 0x7f080021;
			public const int lvFiles = 0x7f080022;
			public const int menu_language = 0x7f080023;
			public const int menu_notes = 0x7f080024;
			public const int menu_rating = 0x7f080025;
			public const int menu_removeAds = 0x7f080026;
			public const int menu_share = 0x7f080027;
			public const int menu_speechToText = 0x7f080028;
			public const int menu_update = 0x7f080029;
			public const int nav_RemoveAds = 0x7f08002a;
			public const int nav_help = 0x7f08002b;
			public const int nav_home = 0x7f08002c;
			public const int nav_notes = 0x7f08002d;
			public const int nav_options = 0x7f08002e;
			public const int nav_settings = 0x7f08002f;
			public const int nav_share = 0x7f080030;
			public const int nav_signout = 0x7f080031;
			public const int nav_speechToText = 0x7f080032;
			public const int navigationView = 0x7f080033;
			public const int new_pdf_toolbar = 0x7f080034;
			public const int next_page_toolbar = 0x7f080035;
			public const int podcasts = 0x7f080036;
			public const int previous_page_toolbar = 0x7f080037;
			public const int seekMaintext = 0x7f080038;
			public const int seekPitch = 0x7f080039;
			public const int seekSpeed = 0x7f08003a;
			public const int spinnerDownloadExt = 0x7f08003b;
			public const int spinnerHighlightColor = 0x7f08003c;
			public const int spinnerVoice = 0x7f08003d;
			public const int togglebtnPlayPause = 0x7f08003e;
			public const int toolbar = 0x7f08003f;
			public const int tvBookPageNo = 0x7f080041;
			public const int tvContactText = 0x7f080043;
			public const int tvCurrentPath = 0x7f080044;
			public const int tvFileName = 0x7f080045;
			public const int tvHeader = 0x7f080046;
			public const int tvHelpText = 0x7f080047;
			public const int tvItemCharCount = 0x7f080048;
			public const int tvItemText = 0x7f080049;
			public const int tvNoBooks = 0x7f08004a;
			public const int tvNoConversions = 0x7f08004b;
			public const int tvPopupMsg = 0x7f08004c;
			public const int tvTtsPopupTitle = 0x7f08004d;
			public const int tvmainMessagettspopup = 0x7f08004e;
			public const int tvsubMessagettspopup = 0x7f08004f;
			public const int txtData = 0x7f080050;
			public const int txtFontSize = 0x7f080051;
			public const int txtGoToPageNo = 0x7f080052;
			public const int txtGoToPageno = 0x7f080053;
			public const int txtHighlightedWords = 0x7f080054;
			public const int txtSpeechResult = 0x7f080055;

			static Id () {
				Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Id () {}
		}

		public partial class Layout {
			public const int GoToPageLayout = 0x7f0b0000;
			public const int Layout1 = 0x7f0b0001;
			public const int Login = 0x7f0b0002;
			public const int PopupGoToPage = 0x7f0b0003;
			public const int PopupGoToShareAudio = 0x7f0b0004;
			public const int PopupInstallTts = 0x7f0b0005;
			public const int PopupLoading = 0x7f0b0006;
			public const int PopupLoadingLayout = 0x7f0b0007;
			public const int PopupRateUs = 0x7f0b0008;
			public const int PopupShareAudioFile = 0x7f0b0009;
			public const int PopupTtsInstalllayout = 0x7f0b000a;
			public const int RateUsLayout = 0x7f0b000b;
			public const int activityOldConversions = 0x7f0b000c;
			public const int activityRemoveAdsPro = 0x7f0b000d;
			public const int activity_audio_books = 0x7f0b000e;
			public const int activity_contact_us = 0x7f0b000f;
			public const int activity_help = 0x7f0b0010;
			public const int activity_main = 0x7f0b0011;
			public const int activity_settings = 0x7f0b0012;
			public const int activity_speech_to_text = 0x7f0b0013;
			public const int file_dialog = 0x7f0b0015;
			public const int file_dialog_row = 0x7f0b0016;
			public const int fragment_home_disabled = 0x7f0b0017;
			public const int list_item_conversion = 0x7f0b0018;

			static Layout () {
				Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Layout () {}
		}

		public partial class Menu {
			public const int HomeMenus = 0x7f0c0000;
			public const int drawer_menu = 0x7f0c0001;
			public const int menu = 0x7f0c0002;
			public const int rootmenu = 0x7f0c0003;
			public const int rootmenuForDisability = 0x7f0c0004;

			static Menu () {
				Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Menu () {}
		}

		public partial class Mipmap {
			public const int ic_launcher_foreground = 0x7f0d0000;

			static Mipmap () {
				Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Mipmap () {}
		}

		public partial class String {
			public const int AD_ID = 0x7f100000;
			public const int AdMobId = 0x7f100001;
			public const int BannerAds = 0x7f100002;
			public const int app_id = 0x7f100003;
			public const int app_name = 0x7f100004;
			public const int close_drawer = 0x7f100005;
			public const int contact_text = 0x7f100006;
			public const int fullscreen_ad_id = 0x7f100007;
			public const int help_text = 0x7f100008;
			public const int home_page_inter_id = 0x7f100009;
			public const int open_drawer = 0x7f10000a;
			public const int report_url = 0x7f10000b;
			public const int speech_prompt = 0x7f10000c;

			static String () {
				Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private String () {}
		}

		public partial class Style {
			public const int Theme_DesignDemo = 0x7f110000;

			static Style () {
				Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Style () {}
		}
	}
}
