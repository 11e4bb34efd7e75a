/*
 * Edits and checks a token and a location id against the remote service before saving them. Both
 * values load from the shared config and are edited through the on-screen keyboard. Apply builds a
 * candidate config, fetches the location's data, and shows its address for confirmation. It then
 * asks for a permission check, and it writes to the shared config and saves only when all of these
 * pass. SuccessStage and FailStage report the outcome, DefaultStage is true when neither is set,
 * and any new entry resets both flags.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Wpf.Views.Config;
using Resto.Front.Api.UI;
using System.Windows;
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Models;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
	public class MtsPremiumConfiguratorModel : BaseModel
	{
		private readonly IViewManager _viewManager;
		private bool _successStage = false;
		private bool _failStage = false;
		private string _authorizationToken;
		private string _locationId;

		public bool SuccessStage
		{
			get => _successStage;
			set
			{
				if (!_successStage.Equals(value))
				{
					_successStage = value;
					// DefaultStage has no field of its own, so each flag setter raises its change
					// as well.
					OnPropertyChanged(nameof(DefaultStage));
					OnPropertyChanged(nameof(SuccessStage));
				}
			}
		}

		public bool FailStage
		{
			get => _failStage;
			set
			{
				if (!_failStage.Equals(value))
				{
					_failStage = value;
					OnPropertyChanged(nameof(DefaultStage));
					OnPropertyChanged(nameof(FailStage));
				}
			}
		}

		public bool DefaultStage
		{
			get => !SuccessStage && !FailStage;
		}

		public string AuthorizationToken
		{
			get => _authorizationToken;
			set
			{
				if (_authorizationToken != value)
				{
					_authorizationToken = value;
					OnPropertyChanged(nameof(AuthorizationToken));
				}
			}
		}

		public string LocationId
		{
			get => _locationId;
			set
			{
				if (_locationId != value)
				{
					_locationId = value;
					OnPropertyChanged(nameof(LocationId));
				}
			}
		}

		public MtsPremiumConfiguratorModel(IViewManager viewManager)
		{
			_viewManager = viewManager;
			RunLoadingOperation(() =>
			{
				SetDefaultStage();
				AuthorizationToken = PluginContext.MtsConfig.AuthorizationToken;
				LocationId = PluginContext.MtsConfig.LocationId;
			});
		}

		public void ShowAuthorizationTokenKeyboard()
		{
			try
			{
				// A new entry clears any success or failure shown for the earlier values.
				AuthorizationToken = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, string.Empty, AuthorizationToken, 64);
				SetDefaultStage();
			}
			catch (System.Exception ex)
			{
				Serilog.Log.Error(ex, ex.Message);
			}
		}

		public void ShowLocationIdKeyboard()
		{
			try
			{
				LocationId = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, string.Empty, LocationId, 32);
				SetDefaultStage();
			}
			catch (System.Exception ex)
			{
				Serilog.Log.Error(ex, ex.Message);
			}
		}

		public void Cancel()
		{
			ViewModel.Window.Dispatcher.Invoke(() =>
			{
				ViewModel.Window.Close();
			});
		}

		public void Apply()
		{
			RunLoadingOperation(() =>
			{
				try
				{
					// Server is taken from the current config and only the two edited fields
					// change. The shared config stays untouched until every check below passes.
					var newConfig = new MtsConfig
					{
						Server = PluginContext.MtsConfig.Server,
						AuthorizationToken = AuthorizationToken,
						LocationId = LocationId
					};

					var client = new PremiumClient(newConfig);
					var response = client.GetLocationData(LocationId);

					// The response is judged, and the address dialog opened, on the window's
					// dispatcher, where WPF windows must be created and shown.
					ViewModel.Window.Dispatcher.Invoke(() =>
					{
						// A transport failure and a completed response without data both end in
						// the fail stage, leaving the config as it was.
						if (response.ResponseStatus != RestSharp.ResponseStatus.Completed)
						{
							SetFailStage();
							return;
						}

						if (response.Data is null)
						{
							SetFailStage();
							return;
						}

						var checkingPointSaleDataView = CheckingPointSaleDataView.Generator(response.Data.Address);
						var dialogResult = checkingPointSaleDataView.ShowDialog();

						if (dialogResult == true)
						{
							ViewModel.Window.Dispatcher.Invoke(() =>
							{
								// The configurator stays minimized while the permission popup is
								// up. The finally block below restores it to maximized on every
								// path, including failures and exceptions.
								ViewModel.Window.WindowState = WindowState.Minimized;
							});

							var userResult = _viewManager.ShowCheckPermissionPopup("B_ADM", true);

							// When the popup returns null, nothing is saved and the stage flags
							// keep their current values.
							if (userResult is null)
							{
								return;
							}

							// The shared config is updated in memory and newConfig is saved, so
							// both hold the same token, id and server.
							PluginContext.MtsConfig.AuthorizationToken = AuthorizationToken;
							PluginContext.MtsConfig.LocationId = LocationId;
							MtsConfigHelper.Save(newConfig);
							SetSuccessStage();
							return;
						}

						// Closing the address dialog without confirming returns to the default
						// stage.
						SetDefaultStage();
					});
				}
				finally
				{
					ViewModel.Window.Dispatcher.Invoke(() =>
					{
						ViewModel.Window.WindowState = WindowState.Maximized;
					});

					ClearLoadingMessage();
				}

			});
		}

		/// <summary>
		/// Blanks both fields without touching the stage flags.
		/// </summary>
		public void ClearingInput()
		{
			try
			{
				AuthorizationToken = string.Empty;
				LocationId = string.Empty;
			}
			catch (System.Exception ex)
			{
				Serilog.Log.Error(ex, ex.Message);
			}
		}

		private void SetSuccessStage()
		{
			FailStage = false;
			SuccessStage = true;
		}

		private void SetFailStage()
		{
			FailStage = true;
			SuccessStage = false;
		}

		private void SetDefaultStage()
		{
			FailStage = false;
			SuccessStage = false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
