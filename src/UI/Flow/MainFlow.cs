/*
 * Routes the player between the guest, login, home and game flows. Each create method builds a
 * flow through the factory, subscribes to its events, and starts it, so finishing one flow starts
 * the next. A logout is stored in a PlayerPrefs key across the scene reload, and the next Start
 * uses that key to open the guest flow in logged-out mode.
 */
using DCCommons.UI.Flow;
using DealOrNoDeal.Networking.Rest.Service;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace DealOrNoDeal.UI.Flow
{
	public class MainFlow : BaseFlow
	{
		public class Factory : PlaceholderFactory<MainFlow>
		{
		}

		private FlowFactory flowFactory;
		private PlayerInfo playerInfo;

		/// <summary>
		/// Set to 1 on logout and deleted on the first guest start afterwards, so the logged-out
		/// mode applies only once.
		/// </summary>
		private string logOutKey = "logOut";

		public MainFlow(FlowFactory flowFactory,  PlayerInfo playerInfo)
		{
			this.flowFactory = flowFactory;
			this.playerInfo = playerInfo;
		}

		public override void Start()
		{
			// Guests enter through the guest flow, and registered players go straight to home.
			if (playerInfo.IsGuestUser)
			{
				if (PlayerPrefs.HasKey(logOutKey))
				{
					createGuestFlow(true);
					PlayerPrefs.DeleteKey(logOutKey);
				}
				else
				{
					createGuestFlow();
				}
			}
			else
			{
				createHomeFlow();
			}
		}

		private void createLoginFlow(bool isGuestUser, bool showSignInView = false)
		{
			var loginFlow = flowFactory.CreateLoginFlow();
			
			loginFlow.SetData(isGuestUser, showSignInView);
			// Back from login always returns to the guest flow.
			loginFlow.OnBackSelected += delegate { createGuestFlow(); };
			loginFlow.OnFinished += delegate { createHomeFlow(); };
			
			loginFlow.Start();
		}

		private void createHomeFlow()
		{
			var homeFlow = flowFactory.CreateHomeFlow();
			homeFlow.OnLogOut += delegate
			{
				PlayerPrefs.SetInt(logOutKey, 1);
				SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			};
			
			homeFlow.OnFinished += delegate { createGameFlow(); };
			
			homeFlow.Start();
		}

		private void createGameFlow()
		{
			var gameFlow = flowFactory.CreateGameFlow();
			
			gameFlow.OnRegisterSelected += delegate { createLoginFlow(playerInfo.IsGuestUser); };
			gameFlow.OnSignInSelected += delegate { createLoginFlow(playerInfo.IsGuestUser, true); };

			// After a game, guests return to the guest flow and registered players return to home.
			gameFlow.OnGameEnded += delegate
			{
				if (playerInfo.IsGuestUser)
				{
					createGuestFlow();
				}
				else
				{
					createHomeFlow();
				}
			};

			gameFlow.Start();
		}

		private void createGuestFlow(bool playerLogOut = false)
		{
			var guestFlow = flowFactory.CreateGuestFlow();

			guestFlow.OnRegisterSelected += delegate { createLoginFlow(true); };
			guestFlow.OnSignInSelected += delegate { createLoginFlow(true, true); };
			guestFlow.OnFinished += delegate { createGameFlow(); };
			guestFlow.SetData(playerLogOut);
			guestFlow.Start();
		}
	}
}
