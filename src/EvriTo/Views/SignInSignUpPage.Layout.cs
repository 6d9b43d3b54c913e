/*
 * Builds the sign-in and create-account page in code; the bound ShowSignInForm value picks which
 * form shows.
 */
using EvriTo.Converters;
using EvriTo.CustomLayouts;
using Xamarin.Forms;

namespace EvriTo.Views
{
	public partial class SignInSignUpPage : ContentPage
	{
		/// <summary>
		/// Page fields are assigned only after the whole view tree is built.
		/// </summary>
		private void InitializeComponent()
		{
			var negateConverter = new NegateBooleanConverter();
			var resources = new ResourceDictionary();
			resources.Add("cnvNegate", negateConverter);
			Resources = resources;

			// Main grid
			var mainGrid = new Grid
			{
				RowSpacing = 20,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Center
			};
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			var centerColumn = new ColumnDefinition();
			centerColumn.SetBinding(ColumnDefinition.WidthProperty, "SignInUpFlow_CentralWidth");
			mainGrid.ColumnDefinitions.Add(centerColumn);
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var brandingLogo = new Image
			{
				Source = "SyveNexBrandingLogo.png",
				HeightRequest = 56,
				WidthRequest = 240,
				Aspect = Aspect.AspectFit
			};
			Grid.SetRow(brandingLogo, 0);
			Grid.SetColumn(brandingLogo, 1);
			mainGrid.Children.Add(brandingLogo);

			var brandingView = new SignInUp_BrandingView();
			Grid.SetRow(brandingView, 1);
			Grid.SetColumn(brandingView, 1);
			mainGrid.Children.Add(brandingView);

			// Tab header
			var tabGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				RowSpacing = 0
			};
			Grid.SetRow(tabGrid, 2);
			Grid.SetColumn(tabGrid, 1);
			tabGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
			tabGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(145) });
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(145) });

			var _lblLogin = new Label
			{
				AutomationId = "lblLogin_Aid",
				Text = "Login",
				FontSize = 18,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow(_lblLogin, 0);
			Grid.SetColumn(_lblLogin, 0);
			_lblLogin.SetBinding(Label.TextColorProperty, "Selected_TextColor");
			var lblLoginTap = new TapGestureRecognizer();
			lblLoginTap.Tapped += LblLogin_Tapped;
			_lblLogin.GestureRecognizers.Add(lblLoginTap);
			tabGrid.Children.Add(_lblLogin);

			var _lblCreateAccount = new Label
			{
				AutomationId = "lblCreateAccount_Aid",
				Text = "Create Account",
				FontSize = 18,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow(_lblCreateAccount, 0);
			Grid.SetColumn(_lblCreateAccount, 1);
			_lblCreateAccount.SetBinding(Label.TextColorProperty, "NotSelected_TextColor");
			var lblCreateAccountTap = new TapGestureRecognizer();
			lblCreateAccountTap.Tapped += LblCreateAccount_Tapped;
			_lblCreateAccount.GestureRecognizers.Add(lblCreateAccountTap);
			tabGrid.Children.Add(_lblCreateAccount);

			var loginBar = new BoxView
			{
				HeightRequest = 7,
				WidthRequest = 145,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow(loginBar, 1);
			Grid.SetColumn(loginBar, 0);
			loginBar.SetBinding(BoxView.ColorProperty, "Selected_BarColor");
			loginBar.SetBinding(VisualElement.IsVisibleProperty, "ShowSignInForm");
			var loginBarTap = new TapGestureRecognizer();
			loginBarTap.Tapped += LblLogin_Tapped;
			loginBar.GestureRecognizers.Add(loginBarTap);
			tabGrid.Children.Add(loginBar);

			var createAccountBar = new BoxView
			{
				HeightRequest = 7,
				WidthRequest = 145,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow(createAccountBar, 1);
			Grid.SetColumn(createAccountBar, 1);
			createAccountBar.SetBinding(BoxView.ColorProperty, "Selected_BarColor");
			createAccountBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSignInForm", converter: negateConverter));
			var createAccountBarTap = new TapGestureRecognizer();
			createAccountBarTap.Tapped += LblCreateAccount_Tapped;
			createAccountBar.GestureRecognizers.Add(createAccountBarTap);
			tabGrid.Children.Add(createAccountBar);

			mainGrid.Children.Add(tabGrid);

			// Sign in form
			var _stackLogin = new StackLayout { Spacing = 15 };
			Grid.SetRow(_stackLogin, 3);
			Grid.SetColumn(_stackLogin, 1);
			_stackLogin.SetBinding(VisualElement.IsVisibleProperty, "ShowSignInForm");

			var _eSignIn_UserNameEmail = new Entry
			{
				AutomationId = "eSignIn_UserNameEmail_Aid",
				Placeholder = "Username/Email"
			};
			_eSignIn_UserNameEmail.SetBinding(Entry.TextProperty, "UserName");
			_stackLogin.Children.Add(_eSignIn_UserNameEmail);

			var _eSignIn_Password = new Entry
			{
				AutomationId = "eSignIn_Password_Aid",
				IsPassword = true,
				Placeholder = "Password"
			};
			_eSignIn_Password.SetBinding(Entry.TextProperty, "Password");
			_stackLogin.Children.Add(_eSignIn_Password);

			var _btnSignIn = new Button
			{
				AutomationId = "btnSignIn_Aid",
				Text = "Log In"
			};
			_btnSignIn.Clicked += BtnSignIn_Clicked;
			_btnSignIn.SetBinding(VisualElement.BackgroundColorProperty, "ButtonBackgroundColor");
			_btnSignIn.SetBinding(Button.TextColorProperty, "ButtonTextColor");
			_stackLogin.Children.Add(new ContentView
			{
				Padding = new Thickness(0, 20, 0, 0),
				Content = _btnSignIn
			});

			var signInErrorLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.Red
			};
			signInErrorLabel.SetBinding(Label.TextProperty, "SignInErrorMessage");
			_stackLogin.Children.Add(signInErrorLabel);

			var _lblSignIn_ForgotPassword = new Label
			{
				Text = "Forgot Password?",
				HorizontalOptions = LayoutOptions.Center
			};
			_lblSignIn_ForgotPassword.SetBinding(Label.TextColorProperty, "Default_TextColor");
			var forgotPasswordTap = new TapGestureRecognizer();
			forgotPasswordTap.Tapped += LblSignIn_ForgotPassword_Tapped;
			_lblSignIn_ForgotPassword.GestureRecognizers.Add(forgotPasswordTap);
			_stackLogin.Children.Add(new ContentView
			{
				Padding = new Thickness(0, 0, 0, 50),
				Content = _lblSignIn_ForgotPassword
			});

			_stackLogin.Children.Add(new BoxView { HeightRequest = 400 });

			mainGrid.Children.Add(_stackLogin);

			// Create account form
			var _stackCreateAccount = new StackLayout { Spacing = 15 };
			Grid.SetRow(_stackCreateAccount, 3);
			Grid.SetColumn(_stackCreateAccount, 1);
			_stackCreateAccount.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSignInForm", converter: negateConverter));

			var vipCodeStack = new StackLayout();
			vipCodeStack.SetBinding(VisualElement.IsVisibleProperty, "AskForVipCode");

			var _eSignUp_VipCode = new Entry
			{
				AutomationId = "eSignUp_VipCode_Aid",
				Placeholder = "Vip Code"
			};
			_eSignUp_VipCode.SetBinding(Entry.TextProperty, "VipCode");
			vipCodeStack.Children.Add(_eSignUp_VipCode);

			var _btnVipCode = new Button
			{
				AutomationId = "btnVipCode_Aid",
				Text = "Send"
			};
			_btnVipCode.Clicked += BtnVipCode_Clicked;
			_btnVipCode.SetBinding(VisualElement.BackgroundColorProperty, "ButtonBackgroundColor");
			_btnVipCode.SetBinding(Button.TextColorProperty, "ButtonTextColor");
			vipCodeStack.Children.Add(new ContentView
			{
				Padding = new Thickness(0, 20, 0, 0),
				Content = _btnVipCode
			});

			var vipCodeErrorLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.Red
			};
			vipCodeErrorLabel.SetBinding(Label.TextProperty, "SignUpVipCodeErrorMessage");
			vipCodeStack.Children.Add(vipCodeErrorLabel);

			vipCodeStack.Children.Add(new BoxView { HeightRequest = 400 });

			_stackCreateAccount.Children.Add(vipCodeStack);

			var signUpStack = new StackLayout();
			signUpStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("AskForVipCode", converter: negateConverter));

			var _eSignUp_FirstName = new Entry
			{
				AutomationId = "eSignUp_FirstName_Aid",
				Placeholder = "First Name"
			};
			_eSignUp_FirstName.SetBinding(Entry.TextProperty, "FirstName");
			signUpStack.Children.Add(_eSignUp_FirstName);

			var _eSignUp_LastName = new Entry
			{
				AutomationId = "eSignUp_LastName_Aid",
				Placeholder = "Last Name"
			};
			_eSignUp_LastName.SetBinding(Entry.TextProperty, "LastName");
			signUpStack.Children.Add(_eSignUp_LastName);

			var _eSignUp_Phone = new Entry
			{
				AutomationId = "eSignUp_Phone_Aid",
				Placeholder = "Phone"
			};
			_eSignUp_Phone.SetBinding(Entry.TextProperty, "Phone");
			signUpStack.Children.Add(_eSignUp_Phone);

			var _eSignUp_Email = new Entry
			{
				AutomationId = "eSignUp_Email_Aid",
				Placeholder = "Email"
			};
			_eSignUp_Email.SetBinding(Entry.TextProperty, "Email");
			signUpStack.Children.Add(_eSignUp_Email);

			var _eSignUp_Password = new Entry
			{
				AutomationId = "eSignUp_Password_Aid",
				IsPassword = true,
				Placeholder = "Create Password"
			};
			_eSignUp_Password.SetBinding(Entry.TextProperty, "Password");
			signUpStack.Children.Add(_eSignUp_Password);

			var _wlSignIn_TOU_UA_1 = new WrapLayout { Padding = new Thickness(0, 0, 0, 20) };
			signUpStack.Children.Add(_wlSignIn_TOU_UA_1);

			var _btnSignUp = new Button
			{
				AutomationId = "btnSignUp_Aid",
				Text = "Register"
			};
			_btnSignUp.Clicked += BtnSignUp_Clicked;
			_btnSignUp.SetBinding(VisualElement.BackgroundColorProperty, "ButtonBackgroundColor");
			_btnSignUp.SetBinding(Button.TextColorProperty, "ButtonTextColor");
			signUpStack.Children.Add(new ContentView
			{
				Padding = new Thickness(0, 20, 0, 0),
				Content = _btnSignUp
			});

			var signUpErrorLabel = new Label
			{
				AutomationId = "lblSignUpErrorMessage_Aid",
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.Red
			};
			signUpErrorLabel.SetBinding(Label.TextProperty, "SignUpErrorMessage");
			signUpStack.Children.Add(signUpErrorLabel);

			var _wlSignIn_TOU_UA_2 = new WrapLayout { Padding = new Thickness(0, 0, 0, 20) };
			signUpStack.Children.Add(_wlSignIn_TOU_UA_2);

			signUpStack.Children.Add(new BoxView { HeightRequest = 400 });

			_stackCreateAccount.Children.Add(signUpStack);

			mainGrid.Children.Add(_stackCreateAccount);

			// Page layout
			var relativeLayout = new RelativeLayout();
			relativeLayout.Children.Add(mainGrid,
				Constraint.RelativeToParent(parent => parent.Width * 0.5 - 155),
				Constraint.Constant(20));

			var syncing = new ActivityIndicator
			{
				Color = Color.FromHex("#2F87D3"),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			syncing.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			syncing.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
			relativeLayout.Children.Add(syncing,
				Constraint.RelativeToParent(parent => parent.Width * 0.47),
				Constraint.RelativeToParent(parent => parent.Height * 0.47));

			var _scrollView = new ScrollView { Content = relativeLayout };

			scrollView = _scrollView;
			lblLogin = _lblLogin;
			lblCreateAccount = _lblCreateAccount;
			stackLogin = _stackLogin;
			eSignIn_UserNameEmail = _eSignIn_UserNameEmail;
			eSignIn_Password = _eSignIn_Password;
			btnSignIn = _btnSignIn;
			lblSignIn_ForgotPassword = _lblSignIn_ForgotPassword;
			stackCreateAccount = _stackCreateAccount;
			eSignUp_VipCode = _eSignUp_VipCode;
			btnVipCode = _btnVipCode;
			eSignUp_FirstName = _eSignUp_FirstName;
			eSignUp_LastName = _eSignUp_LastName;
			eSignUp_Phone = _eSignUp_Phone;
			eSignUp_Email = _eSignUp_Email;
			eSignUp_Password = _eSignUp_Password;
			wlSignIn_TOU_UA_1 = _wlSignIn_TOU_UA_1;
			btnSignUp = _btnSignUp;
			wlSignIn_TOU_UA_2 = _wlSignIn_TOU_UA_2;

			Content = _scrollView;
		}
	}
}
