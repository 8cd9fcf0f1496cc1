using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaLor;
using BeldaLor.Services;
using Xamarin.Essentials;
using PelneRix.Database.Models;
using BeldaLor.PlatformServices;

namespace BeldaLor.Pages.Configuration
{
	/// <summary>
	/// Página que permite configurar as preferencias anonimopolo escolhas de funcionamento e ajuste das telas dos aplicativos.
	/// </summary>
	public partial class AppSettings : ContentPageBase
	{


		/// <summary>
		///Construtor da página de <see cref="AppSettings" /> que serve para configurar as preferencias anonimopolo escolhas de funcionamento e ajuste das telas dos aplicativos.
		/// </summary>
		public AppSettings() : this(string.Empty)
		{
		}

	}



	/// <summary>
	/// Classe ViewModel responsável pela manipulação de dados referentes a individualização das telas e as preferencias anonimopolo escolhas do cliente.
	/// </summary>
	public class AppSettingsViewModel : BaseViewModel
	{


		private BeldaLor.Services.Biometric _biometricService = null;


		public bool showPrivacyTerm { get; set; }

		private bool _anonymousouvidoria = false;


		/// <summary>
		/// Propriedade que retorna se a opção de biometria está desabilitada pelo cliente.
		/// </summary>
		public bool biometricAuthDisabledByUser
		{
			get
			{
				return _biometricService.biometricAuthDisabledByUser;
			}
			set
			{
				// Only a true value clears the stored credential; setting it back to false leaves
				// biometricAuthConfigured and the saved password as they are, so biometric login
				// must be configured again.
				_biometricService.biometricAuthDisabledByUser = value;
				if (value == true)
				{
					_biometricService.biometricAuthConfigured = false;
					// Removing "lastPassword" from SecureStorage ensures the password kept for
					// biometric login cannot be read back once the user has disabled it.
					SecureStorage.Remove("lastPassword");
				}
			}
		}

		/// <summary>
		/// Propriedade que retorna se a opção para habilitar ou desabilitar biometria está disponível ou não.
		/// </summary>
		public bool biometricFeatureAvailable
		{
			get
			{
				return _biometricService.featureAvailable;
			}
		}

		/// <summary>
		/// Propriedade para salvar as configurações do usuário utilizadas na aplicação.
		/// </summary>
		private UserSettingsModel _userSettings = App.userSettings;

		/// <summary>
		/// Propriedade com as informações sobre a aplicação.
		/// </summary>
		public AboutThisAppInfo aboutInfo { get; } = DependencyService.Get<IAssemblyInfoService>().getAppAboutInfo();


		/// <summary>
		/// Construtor padrão da classe  <see cref="AppSettingsViewModel" />.
		/// </summary>
		public AppSettingsViewModel()
		{
			_biometricService = new BeldaLor.Services.Biometric();
		}


		/// <summary>
		/// Método que inicializa o serviço de biometria.
		/// </summary>
		public override async Task<bool> initialize()
		{
			// The biometric service is created in the constructor, but its feature and
			// configuration flags are only meaningful after this call completes.
			return await _biometricService.initialize();
		}

		/// <summary>
		///  Propriedade que indica se o modo kiosk está disponível.
		/// </summary>
		public bool KioskModeFeatureAvailable
		{
			get
			{
				return (App.client.CanActiveKioskMode);
			}
		}

		/// <summary>
		///  Propriedade que indica se as perguntas de segurança estão disponíveis.
		/// </summary>
		public bool SecurityQuestionsAvailable
		{
			get
			{
				// Security questions are offered only when the client's ModelPasswordReset equals
				// 3; any other value hides them.
				return (App.client.ModelPasswordReset == 3);
			}
		}

		/// <summary>
		///  Propriedade que habilita ou desabilita a opção de visualizar menus de equipe ao fazer login.
		/// </summary>
		public bool teamMenusByDefault
		{
			get
			{
				// A missing "teamMenusByDefault" preference reads as false, so team menus stay off
				// until the user turns them on.
				return Preferences.Get("teamMenusByDefault", false);
			}
			set
			{
				Preferences.Set("teamMenusByDefault", value);
			}
		}

		/// <summary>
		///  Propriedade que habilita ou desabilita a opção de Salvar o login da 2ª aba.
		/// </summary>
		public bool SaveLoginSSO
		{
			get
			{
				bool retorno = false;

				// A missing "SalvaLoginSSO" key means the option was never set, so the getter
				// falls back to false instead of throwing on the lookup.
				if (Application.Current.Properties.ContainsKey("SalvaLoginSSO"))
				{
					// The cast assumes only a bool is ever stored under this key, as the setter
					// below does.
					retorno = (bool)Application.Current.Properties["SalvaLoginSSO"];
				}

				return retorno;
			}
			set
			{
				Application.Current.Properties["SalvaLoginSSO"] = value;
				// The save is not awaited, so the setter returns before the property is written to
				// disk and any failure of that write is not observed here.
				Application.Current.SavePropertiesAsync();
			}
		}

		/// <summary>
		///  Propriedade que indica se o SSO está em uso.
		/// </summary>
		public bool UseSSO
		{
			get
			{
				return (App.client.UseSSO);
			}
		}



		/// <summary>
		///  Propriedade anonima ouvidoria
		/// </summary>
		public bool anonymousouvidoria
		{
			get
			{
				return _anonymousouvidoria;
			}
			set { _anonymousouvidoria = value; }
		}



	}
}
