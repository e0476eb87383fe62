/*
 * Tracks a player's sign-in to a social gaming service and keeps eleven achievement flags in step
 * across static fields, PlayerPrefs and Google Play Games through the Prime31 plugin.
 * InitGameSession picks the platform: for PLAY_GAMES it subscribes the GPGManager event handlers,
 * starts silent sign-in and initialises the service, while any value other than GAME_CENTER
 * disables everything. The sign-in handlers set the shared static state and playerIdentifier and
 * reload the flags from per-player PlayerPrefs keys. Nearly every public function returns early
 * when state is DISABLED, and UpdateSocialGaming turns finished missions from
 * LoopHandler.missionsGlobalStatus into stored and reported achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]

public class SocialGaming : MonoBehaviour {

		////////////////////////////////GENERAL PARAMETERS//////////////////////////////

		public static int DISCONNECTED;
		/// <summary>
		/// DISCONNECTED above and LOCAL have no initializer, so both are 0, and state starts at 0,
		/// which the code treats as DISCONNECTED.
		/// </summary>
		public static int LOCAL;

		/// <summary>
		/// Values for state. UpdateSocialGaming runs only while state is CONNECTING (1) or
		/// CONNECTED (2).
		/// </summary>
		public static int DISABLED = -1;
		public static int CONNECTING = 1;
		public static int CONNECTED = 2;

		/// <summary>
		/// Values for platform, a separate field from state: NONE and DISABLED are both -1, and
		/// GAME_CENTER and CONNECTING are both 1, so these numbers only mean something next to the
		/// field they are compared with.
		/// </summary>
		public static int NONE = -1;
		public static int GAME_CENTER = 1;
		public static int PLAY_GAMES = 2;

		public static int platform = NONE;
		public static int state = DISCONNECTED;

		/// <summary>
		/// Prefix of every achievement PlayerPrefs key, so flags are kept apart per player; it is
		/// empty until AuthenticationSucceededEvent sets it.
		/// </summary>
		public static string playerIdentifier = String.Empty;

		/// <summary>
		/// Game-side leaderboard names. PostScore compares against these and swaps in the Play
		/// Games leaderboard id.
		/// </summary>
		public static string HIGHSCORES_LB_ID = "halloweenscarecrow_leaderboard_01";
		public static string TOP_RUNNERS_LB_ID = "halloweenscarecrow_leaderboard_02";

		/// <summary>
		/// Equals the number of flag fields below, which is the largest value
		/// GetUnlockedAchievementsCount can return.
		/// </summary>
		public static int ACHIEVEMENTS_COUNT = 11;

		/// <summary>
		/// Each ACH_ID string is the suffix of a PlayerPrefs key, and the int after it is the
		/// cached flag: 0 locked, 1 unlocked. The ids sent to Play Games are separate literals in
		/// UpdateSocialGaming.
		/// </summary>
		public static string RUN_FOR_01_ACH_ID = "halloweenscarecrow_run_for_01";
		public static int RUN_FOR_01;
		public static string RUN_FOR_02_ACH_ID = "halloweenscarecrow_run_for_02";
		public static int RUN_FOR_02;
		public static string RUN_FOR_03_ACH_ID = "halloweenscarecrow_run_for_03";
		public static int RUN_FOR_03;
		public static string RUN_FOR_04_ACH_ID = "halloweenscarecrow_run_for_04";
		public static int RUN_FOR_04;
		public static string KILL_ZOMBIES_01_ACH_ID = "halloweenscarecrow_kill_zombies_01";
		public static int KILL_ZOMBIES_01;
		public static string KILL_ZOMBIES_02_ACH_ID = "halloweenscarecrow_kill_zombies_02";
		public static int KILL_ZOMBIES_02;
		public static string KILL_ZOMBIES_03_ACH_ID = "halloweenscarecrow_kill_zombies_03";
		public static int KILL_ZOMBIES_03;
		public static string COLLECT_COINS_01_ACH_ID = "halloweenscarecrow_collect_coins_01";
		public static int COLLECT_COINS_01;
		public static string COLLECT_COINS_02_ACH_ID = "halloweenscarecrow_collect_coins_02";
		public static int COLLECT_COINS_02;
		public static string COLLECT_COINS_03_ACH_ID = "halloweenscarecrow_collect_coins_03";
		public static int COLLECT_COINS_03;
		public static string COLLECT_COINS_04_ACH_ID = "halloweenscarecrow_collect_coins_04";
		public static int COLLECT_COINS_04;

		////////////////////////////////////////////////////////////////////////////////


		public static void UnloadUnusedGameAssets() {

				if (platform == GAME_CENTER) {

						if (state == DISABLED) {
						}
				}
		}


		public static void InitGameSession(int ptf) {

				playerIdentifier = String.Empty;

				// For GAME_CENTER, platform and state keep their earlier values, which are NONE
				// and DISCONNECTED on a fresh start.
				if (ptf == GAME_CENTER) {
				}

				else if (ptf == PLAY_GAMES) {
						
						platform = ptf;
						state = DISCONNECTED;

						Prime31.GPGManager.authenticationSucceededEvent   += AuthenticationSucceededEvent;
						Prime31.GPGManager.userSignedOutEvent             += UserSignedOutEvent;
						Prime31.GPGManager.authenticationFailedEvent      += AuthenticationFailedEvent;
						Prime31.GPGManager.submitScoreSucceededEvent              += SubmitScoreSucceededEvent;
						Prime31.GPGManager.submitScoreFailedEvent                 += SubmitScoreFailedEvent;

						// Runs before PlayGameServices.init. state is DISCONNECTED, not DISABLED,
						// here, so it passes the guard and, if isSignedIn is false, asks for
						// silent sign-in and sets CONNECTING.
						SilentPlayerAuthentication();

						Prime31.PlayGameServices.init("YOUR_CLIENT_ID.apps.googleusercontent.com", true, false, true);
						Prime31.PlayGameServices.setToastSettings(Prime31.GPGToastPlacement.Top);

						// A success event raised during the calls above may already have set
						// CONNECTED. This check keeps it from being pushed back to CONNECTING.
						if (state != CONNECTED) state = CONNECTING;								
				}

				else {
						// Any ptf other than 1 or 2 lands here. DISABLED then makes the other
						// public functions return at once.
						platform = NONE;
						state = DISABLED;
				}
		}
		
		
		///////////////////////iOS GameCenter Events///////////////////		


				public static void PlayerAuthenticatedEvent() {
						// Unlike AuthenticationSucceededEvent, this handler does not set
						// playerIdentifier, so keys use whatever it holds. After InitGameSession
						// it is empty and the first key read is "-halloweenscarecrow_run_for_01".
						// A missing key gives 0, so the flag reads as locked.
						state = CONNECTED;

						//Load from PlayerPrefs Achievements status
						RUN_FOR_01 = PlayerPrefs.GetInt(playerIdentifier + "-" + RUN_FOR_01_ACH_ID, 0);
						RUN_FOR_02 = PlayerPrefs.GetInt(playerIdentifier + "-" + RUN_FOR_02_ACH_ID, 0);
						RUN_FOR_03 = PlayerPrefs.GetInt(playerIdentifier + "-" + RUN_FOR_03_ACH_ID, 0);
						RUN_FOR_04 = PlayerPrefs.GetInt(playerIdentifier + "-" + RUN_FOR_04_ACH_ID, 0);
						KILL_ZOMBIES_01 = PlayerPrefs.GetInt(playerIdentifier + "-" + KILL_ZOMBIES_01_ACH_ID, 0);
						KILL_ZOMBIES_02 = PlayerPrefs.GetInt(playerIdentifier + "-" + KILL_ZOMBIES_02_ACH_ID, 0);
						KILL_ZOMBIES_03 = PlayerPrefs.GetInt(playerIdentifier + "-" + KILL_ZOMBIES_03_ACH_ID, 0);
						COLLECT_COINS_01 = PlayerPrefs.GetInt(playerIdentifier + "-" + COLLECT_COINS_01_ACH_ID, 0);
						COLLECT_COINS_02 = PlayerPrefs.GetInt(playerIdentifier + "-" + COLLECT_COINS_02_ACH_ID, 0);
						COLLECT_COINS_03 = PlayerPrefs.GetInt(playerIdentifier + "-" + COLLECT_COINS_03_ACH_ID, 0);
						COLLECT_COINS_04 = PlayerPrefs.GetInt(playerIdentifier + "-" + COLLECT_COINS_04_ACH_ID, 0);			
				}


				public static void PlayerLoggedOutEvent() {
						playerIdentifier = String.Empty;
						state = DISCONNECTED;
				}


				public static void PlayerFailedToAuthenticateEvent(string error) {				
						state = DISCONNECTED;
				}


				public static void ReportScoreFinishedEvent(string leaderBoardId) {}


				public static void ReportScoreFailedEvent(string error) {}


				public static void ReportAchievementFinishedEvent(string id) {}


		///////////////////////Google Play Games Events///////////////////

				public static void AuthenticationSucceededEvent(string user_id) {
						// Sets the identifier before the reads below, which need it as a prefix.
						// With user_id "123" the first key is "123-halloweenscarecrow_run_for_01".
						state = CONNECTED;
						playerIdentifier = user_id;

						//Load from PlayerPrefs Achievements status
						RUN_FOR_01 = PlayerPrefs.GetInt(playerIdentifier + "-" + RUN_FOR_01_ACH_ID, 0);
						RUN_FOR_02 = PlayerPrefs.GetInt(playerIdentifier + "-" + RUN_FOR_02_ACH_ID, 0);
						RUN_FOR_03 = PlayerPrefs.GetInt(playerIdentifier + "-" + RUN_FOR_03_ACH_ID, 0);
						RUN_FOR_04 = PlayerPrefs.GetInt(playerIdentifier + "-" + RUN_FOR_04_ACH_ID, 0);
						KILL_ZOMBIES_01 = PlayerPrefs.GetInt(playerIdentifier + "-" + KILL_ZOMBIES_01_ACH_ID, 0);
						KILL_ZOMBIES_02 = PlayerPrefs.GetInt(playerIdentifier + "-" + KILL_ZOMBIES_02_ACH_ID, 0);
						KILL_ZOMBIES_03 = PlayerPrefs.GetInt(playerIdentifier + "-" + KILL_ZOMBIES_03_ACH_ID, 0);
						COLLECT_COINS_01 = PlayerPrefs.GetInt(playerIdentifier + "-" + COLLECT_COINS_01_ACH_ID, 0);
						COLLECT_COINS_02 = PlayerPrefs.GetInt(playerIdentifier + "-" + COLLECT_COINS_02_ACH_ID, 0);
						COLLECT_COINS_03 = PlayerPrefs.GetInt(playerIdentifier + "-" + COLLECT_COINS_03_ACH_ID, 0);
						COLLECT_COINS_04 = PlayerPrefs.GetInt(playerIdentifier + "-" + COLLECT_COINS_04_ACH_ID, 0);				
				}


				/// <summary>
				/// Also called by CheckConnectionToGooglePlus when the service reports no sign-in.
				/// DISCONNECTED pauses UpdateSocialGaming until the next successful sign-in.
				/// </summary>
				public static void UserSignedOutEvent() {
						playerIdentifier = String.Empty;
						state = DISCONNECTED;
				}


				/// <summary>
				/// playerIdentifier is left as it was. Only state changes, which stops
				/// UpdateSocialGaming from running.
				/// </summary>
				public static void AuthenticationFailedEvent(string error) {				
						state = DISCONNECTED;
				}


				public static void SubmitScoreSucceededEvent(string leaderboardId, Dictionary<string, object> dict) {}


				public static void SubmitScoreFailedEvent(string leaderboardId, string error) {}

				
				
				
		///////////////////////////////////SOCIAL GAMING PUBLIC FUNCTIONS///////////////////////	


		public static void AuthenticatePlayer() {

				// Interactive sign-in. It only asks Play Games when isSignedIn is false, so a
				// player already signed in leaves state untouched.
				if (state == DISABLED) return;

				if (platform == GAME_CENTER) {
				}
				
				else if (platform == PLAY_GAMES) {
						
						if (!Prime31.PlayGameServices.isSignedIn()) {
								Prime31.PlayGameServices.authenticate();
								if (state != CONNECTED) state = CONNECTING;
						}
				}			
		}


		public static void SilentPlayerAuthentication() {

				if (state == DISABLED) return;

				if (platform == GAME_CENTER) {
				}
				
				else if (platform == PLAY_GAMES) {
						
						if (!Prime31.PlayGameServices.isSignedIn()) {
								// Same flow as AuthenticatePlayer, but it asks for sign-in without
								// prompting the player.
								Prime31.PlayGameServices.attemptSilentAuthentication();
								if (state != CONNECTED) state = CONNECTING;								
						}
				}			
		}



		public static void ShowLeaderboards() {

				if (state == DISABLED) return;

				if (platform == GAME_CENTER) {
				}		
				else if (platform == PLAY_GAMES) {						
						

						if (Prime31.PlayGameServices.isSignedIn()) {
							Prime31.PlayGameServices.showLeaderboards();				
						}
						else {
							// Not signed in: starts sign-in and checks again at once. The
							// leaderboard opens in this call only if isSignedIn already reports
							// true after authenticate returns.
							Prime31.PlayGameServices.authenticate();
							if (state != CONNECTED) state = CONNECTING;
							if (Prime31.PlayGameServices.isSignedIn()) {
								Prime31.PlayGameServices.showLeaderboards();
							}
						}	
				}		
		}


		public static void ShowAchievements() {

				if (state == DISABLED) return;

				if (platform == GAME_CENTER) {	
				}								
				else if (platform == PLAY_GAMES) {						
						
						if (Prime31.PlayGameServices.isSignedIn()) {
							Prime31.PlayGameServices.showAchievements();				
						}
						else {
							// Same pattern as ShowLeaderboards. The achievements screen opens only
							// if the check right after authenticate succeeds.
							Prime31.PlayGameServices.authenticate();
							if (state != CONNECTED) state = CONNECTING;
							if (Prime31.PlayGameServices.isSignedIn()) {
								Prime31.PlayGameServices.showAchievements();
							}
						}	
				}
		}


		public static bool IsPlayerAuthenticated() {

				if (state == DISABLED) return false;

				if (platform == GAME_CENTER) {
				}
				
				else if (platform == PLAY_GAMES) {
						
						// The answer comes from the service, not from state, so it can be true
						// while state still says CONNECTING.
						return Prime31.PlayGameServices.isSignedIn();
				}			

				return false;
		}


		public static void ClearSocialGamingData() {

				if (state == DISABLED) return;

				if (platform == GAME_CENTER) {
				}
				
				else if (platform == PLAY_GAMES) {
				}			
		}


		public static void PostScore(int score, string leaderboardID) {

				if (state == DISABLED) return;

				if (platform == GAME_CENTER) {						
				}
				else if (platform == PLAY_GAMES) {
						
						if (Prime31.PlayGameServices.isSignedIn()) {

								// Only the two known names are mapped. Any other leaderboardID, or
								// a player who is not signed in, sends nothing.
								if (leaderboardID == HIGHSCORES_LB_ID)    Prime31.PlayGameServices.submitScore("PLAY_GAMES_LEADERBOARD_ID_01", score, String.Empty);
								else if (leaderboardID == TOP_RUNNERS_LB_ID)  Prime31.PlayGameServices.submitScore("PLAY_GAMES_LEADERBOARD_ID_02", score, String.Empty);
						}
				}											
		}
		
		
		public static void FlushAchievements() {

				if (state == DISABLED) return;

				if (platform == GAME_CENTER) {
				}
		}
		
		public static bool CheckConnectionToGooglePlus() {
				
				if (state == DISABLED) return false;
				
				// Queries Play Games whatever platform is. A failed check also runs the sign-out
				// handler, clearing playerIdentifier and setting DISCONNECTED.
				if (!Prime31.PlayGameServices.isSignedIn()) {
				
						UserSignedOutEvent();
						return false;
				}			
				return true;			
		}


		public static int GetUnlockedAchievementsCount() {

				if (state == DISABLED) return 0;

				// Counts flags above 0, giving 0 to 11. Before a sign-in handler has loaded them,
				// all flags are 0.
				int unlocked_count = 0;
				if (RUN_FOR_01 > 0) unlocked_count++;
				if (RUN_FOR_02 > 0) unlocked_count++;
				if (RUN_FOR_03 > 0) unlocked_count++;
				if (RUN_FOR_04 > 0) unlocked_count++;
				if (KILL_ZOMBIES_01 > 0) unlocked_count++;
				if (KILL_ZOMBIES_02 > 0) unlocked_count++;
				if (KILL_ZOMBIES_03 > 0) unlocked_count++;
				if (COLLECT_COINS_01 > 0) unlocked_count++;
				if (COLLECT_COINS_02 > 0) unlocked_count++;
				if (COLLECT_COINS_03 > 0) unlocked_count++;
				if (COLLECT_COINS_04 > 0) unlocked_count++;
				
				return unlocked_count;
		}



		public static void UpdateSocialGaming() {

				// Runs only while CONNECTING or CONNECTED. DISCONNECTED also covers the state
				// after sign-out or failed sign-in.
				if (state == DISABLED || state == DISCONNECTED)  return;


				// The else-if chain unlocks at most one achievement per call. It takes the first
				// one in order whose flag is 0 and whose mission status (index 0 to 10 for
				// achievements 1 to 11) is 1. If statuses 0 and 4 are both 1, the first call
				// unlocks RUN_FOR_01 and the next unlocks KILL_ZOMBIES_01. A flag already at 1
				// fails its test, so the chain moves on to later entries.
				if (RUN_FOR_01 == 0 && LoopHandler.missionsGlobalStatus[0] == 1) {
						RUN_FOR_01 = 1;	
						// The flag is set and saved under the player's key before reporting, so
						// the same mission does not unlock it again in later calls or sessions for
						// this player.
						PlayerPrefs.SetInt(playerIdentifier + "-" + RUN_FOR_01_ACH_ID, RUN_FOR_01);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_01", true);
				}

				else if (RUN_FOR_02 == 0 && LoopHandler.missionsGlobalStatus[1] == 1) {
						RUN_FOR_02 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + RUN_FOR_02_ACH_ID, RUN_FOR_02);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_02", true);
				}							
				

				else if (RUN_FOR_03 == 0 && LoopHandler.missionsGlobalStatus[2] == 1) {
						RUN_FOR_03 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + RUN_FOR_03_ACH_ID, RUN_FOR_03);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_03", true);
				}

				
				
				else if (RUN_FOR_04 == 0 && LoopHandler.missionsGlobalStatus[3] == 1) {
						RUN_FOR_04 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + RUN_FOR_04_ACH_ID, RUN_FOR_04);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_04", true);
				}



				else if (KILL_ZOMBIES_01 == 0 && LoopHandler.missionsGlobalStatus[4] == 1) {
						KILL_ZOMBIES_01 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + KILL_ZOMBIES_01_ACH_ID, KILL_ZOMBIES_01);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_05", true);
				}

				


				else if (KILL_ZOMBIES_02 == 0 && LoopHandler.missionsGlobalStatus[5] == 1) {
						KILL_ZOMBIES_02 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + KILL_ZOMBIES_02_ACH_ID, KILL_ZOMBIES_02);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_06", true);
				}



				else if (KILL_ZOMBIES_03 == 0 && LoopHandler.missionsGlobalStatus[6] == 1) {
						KILL_ZOMBIES_03 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + KILL_ZOMBIES_03_ACH_ID, KILL_ZOMBIES_03);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_07", true);
				}



				else if (COLLECT_COINS_01 == 0 && LoopHandler.missionsGlobalStatus[7] == 1) {
						COLLECT_COINS_01 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + COLLECT_COINS_01_ACH_ID, COLLECT_COINS_01);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_08", true);
				}



				else if (COLLECT_COINS_02 == 0 && LoopHandler.missionsGlobalStatus[8] == 1) {
						COLLECT_COINS_02 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + COLLECT_COINS_02_ACH_ID, COLLECT_COINS_02);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_09", true);
				}



				else if (COLLECT_COINS_03 == 0 && LoopHandler.missionsGlobalStatus[9] == 1) {
						COLLECT_COINS_03 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + COLLECT_COINS_03_ACH_ID, COLLECT_COINS_03);
						
						if (platform == GAME_CENTER) {
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_10", true);
				}

				
				
				else if (COLLECT_COINS_04 == 0 && LoopHandler.missionsGlobalStatus[10] == 1) {
						// The last entry in the chain. Mission status index 10 maps to the
						// eleventh Play Games achievement id.
						COLLECT_COINS_04 = 1;	
						PlayerPrefs.SetInt(playerIdentifier + "-" + COLLECT_COINS_04_ACH_ID, COLLECT_COINS_04);
						
						if (platform == GAME_CENTER) {
								return;
						}
						
						else if (platform == PLAY_GAMES) Prime31.PlayGameServices.unlockAchievement("PLAY_GAMES_ACHIEVEMENT_ID_11", true);
				}		
		}
}
