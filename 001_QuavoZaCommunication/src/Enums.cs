using System;
using System.Collections.Generic;

namespace QuavoZa.Communication
{
	/// <summary>
	/// Looks up Encryption instances by integer key index. ContainsEncryptionKey lets a caller
	/// check an index before calling GetEncryption.
	/// </summary>
	public interface IEncryptionPool
	{
		Encryption GetEncryption(int selectKeyIndex);
		bool ContainsEncryptionKey(int selectKeyIndex);
	}

	/// <summary>
	/// Selects an Encryption by a hosting environment key string rather than an index.
	/// </summary>
	public interface IHostingEnvironmentEncryptionProvider
	{
		Encryption GetEncryption(string selectHostingEnvironmentKey);
	}

	/// <summary>
	/// Reports an exception together with a header text.
	/// </summary>
	public interface IExceptionFeedback
	{
		void ExceptionFeedback(Exception ex, string header);
	}

	public interface IExceptionHandler
	{
		void HandleException(Exception ex);
	}

	/// <summary>
	/// Trace takes a caption followed by params values, so arr is an empty array when only a
	/// caption is passed.
	/// </summary>
	public interface ITraceAndExceptionHandler
	{
		void Trace(string selectCaption, params object[] arr);
		void LogException(Exception ex);
	}

	public interface IProgressFeedback
	{
		void FeedbackProgress(string s);
	}

	/// <summary>
	/// FeedbackMessage returns nothing. FeedbackQuestion returns one of the three
	/// FeedbackAnswerEnum values.
	/// </summary>
	public interface IMessageQuestionFeedback
	{
		void FeedbackMessage(string s);

		FeedbackAnswerEnum FeedbackQuestion(string s);
	}

	/// <summary>
	/// Messages, questions and progress in one; Feedback implements it from one handler of each.
	/// </summary>
	public interface IFeedback : IMessageQuestionFeedback, IProgressFeedback
	{
	}

	/// <summary>
	/// Values are implicit 0-2, so Yes is default(FeedbackAnswerEnum), and reordering the members
	/// changes their numbers.
	/// </summary>
	public enum FeedbackAnswerEnum
	{
		Yes,
		No,
		Cancel
	}

	public interface ILauncherVersionHandler
	{
		int GetCurrentLauncherVersion();
		/// <summary>
		/// Returns the upgrade bytes, build number and file name together through out parameters.
		/// </summary>
		void GetCurrentLauncherUpgradeData(out byte[] data, out Int32 buildVersion, out string fileName);
		int GetControlPanelVersion();
		UInt64 GetControlPanelCRC();
		Int64 GetControlPanelTotalDataSize();
		/// <summary>
		/// selectVersion comes after the two out parameters, so positional calls must keep that
		/// order.
		/// </summary>
		void GetControlPanelFileData(out List<byte[]> fileData, out string[] fileNames, int selectVersion);
	}

	/// <summary>
	/// Resolves users and systems by user name, global id, system user id with system key, or role.
	/// </summary>
	public interface IUserHandler
	{
		void LookForDataChanges(double maximumIntervalMilliseconds);
		bool IsKnownUser(string userName);
		Guid GetPasswordHash(string userName);
		Guid GetGlobalUserID(string userName);
		string GetUserName(Guid globalUserID);
		/// <summary>
		/// Overload that resolves a global id from an int system user id scoped by a system key,
		/// instead of from a user name.
		/// </summary>
		Guid GetGlobalUserID(int systemUserID, string systemKey);
		/// <summary>
		/// WideAccountRoleEnum is marked Obsolete, so implementing or calling this member produces
		/// a compiler warning.
		/// </summary>
		Guid[] GetGlobalUserIDsByRole(string systemKey, WideAccountRoleEnum selectRole, bool returnAllUsersIfRoleIsMissing);
		Guid GetGlobalSystemID(string systemKey);

		/// <summary>
		/// Per-user data is passed as separate arrays, while the business limit, inviter and system
		/// key apply to the whole call. The outcome is returned as a bool with errorMessage,
		/// messages and usersExists.
		/// </summary>
		bool Invite(
			int[] selectSystemUserIDs,
			string[] selectUserNames,
			bool selectLimitToBusiness,
			string[] selectFirstNames,
			string[] selectLastNames,
			LanguageEnum[] selectDefaultLanguages,
			Guid selectInvitorGlobalID,
			string selectSystemKey,
			out Message[] messages,
			out string errorMessage,
			out bool[] usersExists);

		/// <summary>
		/// Same result shape as Invite, but users are identified only by system user id.
		/// </summary>
		bool UnInvite(
			int[] selectSystemUserIDs,
			Guid selectUnInvitorGlobalID,
			string selectSystemKey,
			out Message[] messages,
			out string errorMessage,
			out bool[] usersExists);

		/// <summary>
		/// Returns four values through out parameters, including a Guid encryption key and a
		/// license expiry date.
		/// </summary>
		void GetUserInformation(Guid userID, out Guid encryptionKey, out LanguageEnum language, out DateTime licenseExpiryDate, out bool isLimitedUser);
		string GetUserLogonMessage(Guid userID);
		string[] GetSystemKeysForUser(Guid userID);
		string GetLogConfigForUser(Guid userID);

		/// <summary>
		/// The three lists are supplied by the caller rather than created here; agreementAccepted
		/// comes back as an out value.
		/// </summary>
		void LoadSystemAccessForUser(Guid selectUserID, List<Guid> systemIds, List<int> SystemUserIDs, List<SystemAccessPermissionEnum[]> userPermissions, bool includeAllSystemsForSuperDuperUsers, out bool agreementAccepted);
		void GetSystemInformation(Guid systemID, out string authentificationKey);
		MessageTransportPreferences GetMessageTransportPreferences(Guid selectAccountID);
		WideTerminal.ResetPasswordResponse ResetPassword(string userName, string machineName, string windowsUserName, string windowsDomain);
		bool ValidateLimitedUserName(string systemKey, string userName, out string msg, out bool userExists);
	}

	/// <summary>
	/// Both GetSendData overloads take a timeout and an ISocketCancelator. The longer one also
	/// takes an IFeedback and a long[] of feedback data.
	/// </summary>
	public interface IWebSocket
	{
		byte[] GetSendData(byte[] buffer, TimeSpan timeOut, QuavoZa.Communication.Net.ISocketCancelator selectSocketCancelator);
		byte[] GetSendData(byte[] buffer, TimeSpan timeOut, QuavoZa.Communication.Net.ISocketCancelator selectSocketCancelator, IFeedback initializationFeedback, long[] feedbackData);
		void Reset();
		bool TestIsConnected(TimeSpan testTimeOut);
		bool TestIsConnected(TimeSpan testTimeOut, IFeedback selectFeedback);
		string GetCurrentAddress();
		string GetConnectionName();
		/// <summary>
		/// ConnectionStatusEnum is marked Obsolete, so implementers of this property get a compiler
		/// warning.
		/// </summary>
		ConnectionStatusEnum Status { get; }
		/// <summary>
		/// Takes a timeout, while UnholdAddress takes none.
		/// </summary>
		void HoldAddress(TimeSpan selectTimeOut);
		void UnholdAddress();
		bool IsUsingProxy();
	}

	/// <summary>
	/// Messages are read from a stack with a count cap, then reported back by Guid as sent or not
	/// sent.
	/// </summary>
	public interface IMessageHandler
	{
		void AddMessage(Message[] selectMessage);
		Message[] GetMessagesInStack(int selectMaxCount);
		void SetMessagesSentOk(Guid[] selectMessageIDs);
		void SetMessagesNotSent(Guid[] selectMessageIDs);
	}

	/// <summary>
	/// Attachment names and attachment bytes are passed as two separate collections, a string[] and
	/// a List&lt;byte[]&gt;.
	/// </summary>
	public interface IEmailService
	{
		void Send(
			 string selectFromAddress,
			 string selectFromDisplayName,
			 string selectToAddress,
			 string selectToDisplayName,
			 string selectSubject,
			 string selectBody,
			 string[] selectAttachementNames,
			 List<byte[]> selectAttachementData);
	}

	/// <summary>
	/// FileID is UInt64, the same type IWideFileService uses for file ids.
	/// </summary>
	public interface IFileDetail
	{
		UInt64 FileID { get; }
		string Name { get; }
		string Path { get; }
	}

	/// <summary>
	/// Implicit values 0-2, so PlainText is the default value.
	/// </summary>
	public enum EncryptionAlgorithmEnum
	{
		PlainText,
		DESsingle,
		Rijndael_128
	}

	/// <summary>
	/// Each value is a distinct power of two so values can be combined. There is no [Flags]
	/// attribute, so ToString of a combination prints the number rather than the names.
	/// </summary>
	public enum SystemAccessPermissionEnum
	{
		AnyLanguage = 1,
		Impersonate = 2,
		/// <summary>
		/// Value 4 stays declared; reusing it for another permission would change the meaning of
		/// already stored combinations.
		/// </summary>
		[Obsolete("Elevated permissions was removed with job #142154")]
		ElevatedPermissions = 4,
		AnyPermission = 8,
		AnyCulture = 16,
		DirectDataAccess = 32,
		ManageAdministrators = 64,
		ManagePowerUserPermissions = 128,
		ManageSystems = 256,
		/// <summary>
		/// This is the highest bit in use; the next permission would be 1024.
		/// </summary>
		ManagesLicenses = 512
	}

	/// <summary>
	/// This enumeration represents the overall state of the connection status.
	/// </summary>
	[Obsolete]
		public enum ConnectionStatusEnum
		{
			/// <summary>
			/// Nothing has been tried yet.
			/// </summary>
			Unknown,
			/// <summary>
			/// No working connection is known.
			/// </summary>
			NoConnection,
			/// <summary>
			/// A request is in progress.
			/// </summary>
			ResolvingConnection,
			/// <summary>
			/// Connection is up and ready to use.
			/// </summary>
			Connected
		}

	/// <summary>
	/// This enumeration holds different types of action in the bumblebee user handler.
	/// </summary>
	public enum WideUserActivityTypeEnum
	{
			/// <summary>
			/// Logged action was a login
			/// </summary>
			Login = 0,

			/// <summary>
			/// Obsolete. Use Login instead.
			/// </summary>
			StartSession = 1,

			/// <summary>
			/// Logged action was a failed logon attempt with bad password
			/// </summary>
			LoginFailBadPassword = 2,

			/// <summary>
			/// Logged action was a failed logon attempt with the user not being confirmed
			/// </summary>
			LoginFailNotConfirmed = 3,

			/// <summary>
			/// A failed logon attempt with unknown username
			/// </summary>
			UserNameNotFound = 4,

      /// <summary>
      /// Logon using SSO token
      /// </summary>
      LoginUsingSSO = 5
    };

	/// <summary>
	/// Tell how to sync another server in a pair
	/// </summary>
	public enum WideSynchronizationModeEnum
	{
			/// <summary>
			/// Tells this server to act as master
			/// </summary>
			Master = 0,

			/// <summary>
			/// Tells this server to act as slave.
			/// </summary>
			Slave = 1
	};

	/// <summary>
	/// Bind to a specific culture on connection within the QuavoZa Web Service
	/// </summary>
	public enum CultureLCIDEnum
	{
			/// <summary>
			/// Culture 1078 / Afrikaans
			/// </summary>
			Afrikaans = 1078,

			/// <summary>
			/// Culture 1052 / Albanian
			/// </summary>
			Albanian = 1052,

			/// <summary>
			/// Culture 14337 / Arabic (U.A.E.)
			/// </summary>
			ArabicUAE = 14337,

			/// <summary>
			/// Culture 15361 / Arabic (Bahrain)
			/// </summary>
			ArabicBahrain = 15361,

			/// <summary>
			/// Culture 5121 / Arabic (Algeria)
			/// </summary>
			ArabicAlgeria = 5121,

			/// <summary>
			/// Culture 3073 / Arabic (Egypt)
			/// </summary>
			ArabicEgypt = 3073,

			/// <summary>
			/// Culture 2049 / Arabic (Iraq)
			/// </summary>
			ArabicIraq = 2049,

			/// <summary>
			/// Culture 11265 / Arabic (Jordan)
			/// </summary>
			ArabicJordan = 11265,

			/// <summary>
			/// Culture 13313 / Arabic (Kuwait)
			/// </summary>
			ArabicKuwait = 13313,

			/// <summary>
			/// Culture 12289 / Arabic (Lebanon)
			/// </summary>
			ArabicLebanon = 12289,

			/// <summary>
			/// Culture 4097 / Arabic (Libya)
			/// </summary>
			ArabicLibya = 4097,

			/// <summary>
			/// Culture 6145 / Arabic (Morocco)
			/// </summary>
			ArabicMorocco = 6145,

			/// <summary>
			/// Culture 8193 / Arabic (Oman)
			/// </summary>
			ArabicOman = 8193,

			/// <summary>
			/// Culture 16385 / Arabic (Qatar)
			/// </summary>
			ArabicQatar = 16385,

			/// <summary>
			/// Culture 1025 / Arabic (Saudi Arabia)
			/// </summary>
			ArabicSaudiaArabia = 1025,

			/// <summary>
			/// Culture 10241 / Arabic (Syria)
			/// </summary>
			ArabicSyria = 10241,

			/// <summary>
			/// Culture 7169 / Arabic (Tunisia)
			/// </summary>
			ArabicTunisia = 7169,

			/// <summary>
			/// Culture 9217 / Arabic (Yemen)
			/// </summary>
			ArabicYemen = 9217,

			/// <summary>
			/// Culture 1069 / Basque
			/// </summary>
			Basque = 1069,

			/// <summary>
			/// Culture 1059 / Belarusian
			/// </summary>
			Belarusian = 1059,

			/// <summary>
			/// Culture 1026 / Bulgarian
			/// </summary>
			Bulgarian = 1026,

			/// <summary>
			/// Culture 1027 / Catalan
			/// </summary>
			Catalan = 1027,

			/// <summary>
			/// Culture 4 / Chinese
			/// </summary>
			Chinese = 4,

			/// <summary>
			/// Culture 2052 / Chinese (PRC)
			/// </summary>
			ChinesePRC = 2052,

			/// <summary>
			/// Culture 3076 / Chinese (Hong Kong)
			/// </summary>
			ChineseHongKong = 3076,

			/// <summary>
			/// Culture 4100 / Chinese (Singapore)
			/// </summary>
			ChineseSingapore = 4100,

			/// <summary>
			/// Culture 1028 / Chinese (Taiwan)
			/// </summary>
			ChineseTaiwan = 1028,

			/// <summary>
			/// Culture 1050 / Croatian
			/// </summary>
			Croatian = 1050,

			/// <summary>
			/// Culture 1029 / Czech
			/// </summary>
			Czech = 1029,

			/// <summary>
			/// Culture 1030 / Danish
			/// </summary>
			Danish = 1030,

			/// <summary>
			/// Culture 1043 / Dutch (Standard)
			/// </summary>
			Dutch = 1043,

			/// <summary>
			/// Culture 2067 / Dutch (Belgium)
			/// </summary>
			DutchBelgium = 2067,

			/// <summary>
			/// Culture 9 / English
			/// </summary>
			English = 9,

			/// <summary>
			/// Culture 3081 / English (Australia)
			/// </summary>
			EnglishAustralia = 3081,

			/// <summary>
			/// Culture 10249 / English (Belize)
			/// </summary>
			EnglishBelize = 10249,

			/// <summary>
			/// Culture 4105 / English (Canada)
			/// </summary>
			EnglishCanada = 4105,

			/// <summary>
			/// Culture 6153 / English (Ireland)
			/// </summary>
			EnglishIreland = 6153,

			/// <summary>
			/// Culture 8201 / English (Jamaica)
			/// </summary>
			EnglishJamaica = 8201,

			/// <summary>
			/// Culture 5129 / English (New Zealand)
			/// </summary>
			EnglishNewZealand = 5129,

			/// <summary>
			/// Culture 7177 / English (South Africa)
			/// </summary>
			EnglishSouthAfrica = 7177,

			/// <summary>
			/// Culture 11273 / English (Trinidad)
			/// </summary>
			EnglishTrinidad = 11273,

			/// <summary>
			/// Culture 2057 / English (United Kingdom)
			/// </summary>
			EnglishUnitedKingdom = 2057,

			/// <summary>
			/// Culture 1033 / English (United States)
			/// </summary>
			EnglishUnitedStates = 1033,

			/// <summary>
			/// Culture 1061 / Estonian
			/// </summary>
			Estonian = 1061,

			/// <summary>
			/// Culture 1065 / Farsi
			/// </summary>
			Farsi = 1065,

			/// <summary>
			/// Culture 1035 / Finnish
			/// </summary>
			Finnish = 1035,

			/// <summary>
			/// Culture 1080 / Faeroese
			/// </summary>
			Faeroese = 1080,

			/// <summary>
			/// Culture 1036 / French (Standard)
			/// </summary>
			FrenchStandard = 1036,

			/// <summary>
			/// Culture 2060 / French (Belgium)
			/// </summary>
			FrenchBelgium = 2060,

			/// <summary>
			/// Culture 3084 / French (Canada)
			/// </summary>
			FrenchCanada = 3084,

			/// <summary>
			/// Culture 5132 / French (Luxembourg)
			/// </summary>
			FrenchLuxembourg = 5132,

			/// <summary>
			/// Culture 4108 / French (Switzerland)
			/// </summary>
			FrenchSwitzerland = 4108,

			/// <summary>
			/// Culture 1084 / Gaelic (Scotland)
			/// </summary>
			GaelicScotland = 1084,

			/// <summary>
			/// Culture 1031 / German (Standard)
			/// </summary>
			GermanStandard = 1031,

			/// <summary>
			/// Culture 3079 / German (Austria)
			/// </summary>
			GermanAustrian = 3079,

			/// <summary>
			/// Culture 5127 / German (Lichtenstein)
			/// </summary>
			GermanLichtenstein = 5127,

			/// <summary>
			/// Culture 4103 / German (Luxembourg)
			/// </summary>
			GermanLuxembourg = 4103,

			/// <summary>
			/// Culture 2055 / German (Switzerland)
			/// </summary>
			GermanSwitzerland = 2055,

			/// <summary>
			/// Culture 1032 / Greek
			/// </summary>
			Greek = 1032,

			/// <summary>
			/// Culture 1037 / Hebrew
			/// </summary>
			Hebrew = 1037,

			/// <summary>
			/// Culture 1081 / Hindi
			/// </summary>
			Hindi = 1081,

			/// <summary>
			/// Culture 1038 / Hungarian
			/// </summary>
			Hungarian = 1038,

			/// <summary>
			/// Culture 1039 / Icelandic
			/// </summary>
			Icelandic = 1039,

			/// <summary>
			/// Culture 1057 / Indonesian
			/// </summary>
			Indonesian = 1057,

			/// <summary>
			/// Culture 1040 / Italian (Standard)
			/// </summary>
			ItalianStandard = 1040,

			/// <summary>
			/// Culture 2064 / Italian (Switzerland)
			/// </summary>
			ItalianSwitzerland = 2064,

			/// <summary>
			/// Culture 1041 / Japanese
			/// </summary>
			Japanese = 1041,

			/// <summary>
			/// Culture 1042 / Korean
			/// </summary>
			Korean = 1042,

			/// <summary>
			/// Culture 1062 / Latvian
			/// </summary>
			Latvian = 1062,

			/// <summary>
			/// Culture 1063 / Lithuanian
			/// </summary>
			Lithuanian = 1063,

			/// <summary>
			/// Culture 1071 / Macedonian
			/// </summary>
			Macedonian = 1071,

			/// <summary>
			/// Culture 1086 / Malay (Malaysia)
			/// </summary>
			MalayMalaysia = 1086,

			/// <summary>
			/// Culture 1082 / Maltese
			/// </summary>
			Maltese = 1082,

			/// <summary>
			/// Culture 1044 / Norwegian (BokmÃ¥l)
			/// </summary>
			NorwegianBokmol = 1044,

			/// <summary>
			/// Culture 1045 / Polish
			/// </summary>
			Polish = 1045,

			/// <summary>
			/// Culture 2070 / Portuguese (Standard)
			/// </summary>
			PortugueseStandard = 2070,

			/// <summary>
			/// Culture 1046 / Portuguese (Brazil)
			/// </summary>
			PortugueseBrazil = 1046,

			/// <summary>
			/// Culture 1047 / Raeto-Romance
			/// </summary>
			RaetoRomance = 1047,

			/// <summary>
			/// Culture 1048 / Romanian
			/// </summary>
			Romanian = 1048,

			/// <summary>
			/// Culture 2072 / Romanian (Moldova)
			/// </summary>
			RomanianMoldova = 2072,

			/// <summary>
			/// Culture 1049 / Russian
			/// </summary>
			Russian = 1049,

			/// <summary>
			/// Culture 2073 / Russian (Moldova)
			/// </summary>
			RussianMoldova = 2073,

			/// <summary>
			/// Culture 3098 / Serbian (Cyrillic)
			/// </summary>
			SerbianCyrillic = 3098,

			/// <summary>
			/// Culture 1074 / Setsuana
			/// </summary>
			Setsuana = 1074,

			/// <summary>
			/// Culture 1060 / Slovenian
			/// </summary>
			Slovenian = 1060,

			/// <summary>
			/// Culture 1051 / Slovak
			/// </summary>
			Slovak = 1051,

			/// <summary>
			/// Culture 1070 / Sorbian
			/// </summary>
			Sorbian = 1070,

			/// <summary>
			/// Culture 1034 / Spanish (Standard)
			/// </summary>
			SpanishStandard = 1034,

			/// <summary>
			/// Culture 11274 / Spanish (Argentina)
			/// </summary>
			SpanishArgentina = 11274,

			/// <summary>
			/// Culture 16394 / Spanish (Bolivia)
			/// </summary>
			SpanishBolivia = 16394,

			/// <summary>
			/// Culture 13322 / Spanish (Chile)
			/// </summary>
			SpanishChile = 13322,

			/// <summary>
			/// Culture 9226 / Spanish (Colombia)
			/// </summary>
			SpanishColumbia = 9226,

			/// <summary>
			/// Culture 5130 / Spanish (Costa Rica)
			/// </summary>
			SpanishCostaRica = 5130,

			/// <summary>
			/// Culture 7178 / Spanish (Dominican Republic)
			/// </summary>
			SpanishDominicanRepublic = 7178,

			/// <summary>
			/// Culture 12298 / Spanish (Ecuador)
			/// </summary>
			SpanishEcuador = 12298,

			/// <summary>
			/// Culture 4106 / Spanish (Guatemala)
			/// </summary>
			SpanishGuatemala = 4106,

			/// <summary>
			/// Culture 18442 / Spanish (Honduras)
			/// </summary>
			SpanishHonduras = 18442,

			/// <summary>
			/// Culture 2058 / Spanish (Mexico)
			/// </summary>
			SpanishMexico = 2058,

			/// <summary>
			/// Culture 19466 / Spanish (Nicaragua)
			/// </summary>
			SpanishNicaragua = 19466,

			/// <summary>
			/// Culture 6154 / Spanish (Panama)
			/// </summary>
			SpanishPanama = 6154,

			/// <summary>
			/// Culture 10250 / Spanish (Peru)
			/// </summary>
			SpanishPeru = 10250,

			/// <summary>
			/// Culture 20490 / Spanish (Puerto Rico)
			/// </summary>
			SpanishPuertoRico = 20490,

			/// <summary>
			/// Culture 15370 / Spanish (Paraguay)
			/// </summary>
			SpanishParaguay = 15370,

			/// <summary>
			/// Culture 17418 / Spanish (El Salvador)
			/// </summary>
			SpanishElSalvador = 17418,

			/// <summary>
			/// Culture 14346 / Spanish (Uruguay)
			/// </summary>
			SpanishUruguay = 14346,

			/// <summary>
			/// Culture 8202 / Spanish (Venezuela)
			/// </summary>
			SpanishVenezuela = 8202,

			/// <summary>
			/// Culture 1072 / Sutu
			/// </summary>
			Sutu = 1072,

			/// <summary>
			/// Culture 1053 / Swedish
			/// </summary>
			Swedish = 1053,

			/// <summary>
			/// Culture 2077 / Swedish (Finland)
			/// </summary>
			SwedishFinland = 2077,

			/// <summary>
			/// Culture 1054 / Thai
			/// </summary>
			Thai = 1054,

			/// <summary>
			/// Culture 1055 / Turkish
			/// </summary>
			Turkish = 1055,

			/// <summary>
			/// Culture 1073 / Tsonga
			/// </summary>
			Tsonga = 1073,

			/// <summary>
			/// Culture 1058 / Ukranian
			/// </summary>
			Ukranian = 1058,

			/// <summary>
			/// Culture 1056 / Urdu
			/// </summary>
			UrduPakistan = 1056,

			/// <summary>
			/// Culture 1066 / Vietnamese
			/// </summary>
			Vietnamese = 1066,

			/// <summary>
			/// Culture 1076 / Xhosa
			/// </summary>
			Xhosa = 1076,

			/// <summary>
			/// Culture 1085 / Yiddish
			/// </summary>
			Yiddish = 1085,

			/// <summary>
			/// Culture 1077 / Zulu
			/// </summary>
			Zulu = 1077
		}

	/// <summary>
	/// Languages to be used in communication between parties
	/// </summary>
	public enum LanguageEnum
	{
			/// <summary>
			/// Declared first, but every member has an explicit value, so declaration order does
			/// not affect numbers. LanguageRepository stores this value as an Int32 in its header,
			/// so existing numbers must not change.
			/// </summary>
			DatabaseLanguage = 99999,
			/// <summary>
			/// value = 0
			/// </summary>
			Default = 0,
			/// <summary>
			/// value = 1
			/// </summary>
			Swedish = 0x1,
			/// <summary>
			/// value = 2
			/// </summary>
			English = 0x2,
			/// <summary>
			/// value = 3
			/// </summary>
			Danish = 0x3,
			/// <summary>
			/// value = 4
			/// </summary>
			Norwegian = 0x4,
			/// <summary>
			/// value = 5
			/// </summary>
			Polish = 0x5,
			/// <summary>
			/// value = 6
			/// </summary>
			German = 0x6,
			/// <summary>
			/// value = 7
			/// </summary>
			Latvian = 0x7,
			/// <summary>
			/// value = 8
			/// </summary>
			Russian = 0x8,
			/// <summary>
			/// value = 9
			/// </summary>
			French = 0x9,
			/// <summary>
			/// value = 10
			/// </summary>
			Dutch = 0xA,
			/// <summary>
			/// value = 11
			/// </summary>
			Italian = 0xB,
			/// <summary>
			/// value = 12
			/// </summary>
			Spanish = 0xC,
			/// <summary>
			/// value = 13
			/// </summary>
			Czech = 0xD,
			/// <summary>
			/// value = 14
			/// </summary>
			SimplifiedChinese = 0xE,
			/// <summary>
			/// value = 15
			/// </summary>
			Hungarian = 0xF,
			/// <summary>
			/// value = 16
			/// </summary>
			Portuguese = 0x10,
			/// <summary>
			/// Culture 1078 / Afrikaans
			/// </summary>
			Afrikaans = 0x11,

			/// <summary>
			/// Culture 1052 / Albanian
			/// </summary>
			Albanian = 0x12,

			/// <summary>
			/// Culture 14337 / Arabic (U.A.E.)
			/// </summary>
			ArabicUAE = 0x13,

			/// <summary>
			/// Culture 15361 / Arabic (Bahrain)
			/// </summary>
			ArabicBahrain = 0x14,

			/// <summary>
			/// Culture 5121 / Arabic (Algeria)
			/// </summary>
			ArabicAlgeria = 0x15,

			/// <summary>
			/// Culture 3073 / Arabic (Egypt)
			/// </summary>
			ArabicEgypt = 0x16,

			/// <summary>
			/// Culture 2049 / Arabic (Iraq)
			/// </summary>
			ArabicIraq = 0x17,

			/// <summary>
			/// Culture 11265 / Arabic (Jordan)
			/// </summary>
			ArabicJordan = 0x18,

			/// <summary>
			/// Culture 13313 / Arabic (Kuwait)
			/// </summary>
			ArabicKuwait = 0x19,

			/// <summary>
			/// Culture 12289 / Arabic (Lebanon)
			/// </summary>
			ArabicLebanon = 0x1A,

			/// <summary>
			/// Culture 4097 / Arabic (Libya)
			/// </summary>
			ArabicLibya = 0x1B,

			/// <summary>
			/// Culture 6145 / Arabic (Morocco)
			/// </summary>
			ArabicMorocco = 0x1C,

			/// <summary>
			/// Culture 8193 / Arabic (Oman)
			/// </summary>
			ArabicOman = 0x1D,

			/// <summary>
			/// Culture 16385 / Arabic (Qatar)
			/// </summary>
			ArabicQatar = 0x1E,

			/// <summary>
			/// Culture 1025 / Arabic (Saudi Arabia)
			/// </summary>
			ArabicSaudiaArabia = 0x1F,

			/// <summary>
			/// Culture 10241 / Arabic (Syria)
			/// </summary>
			ArabicSyria = 0x20,

			/// <summary>
			/// Culture 7169 / Arabic (Tunisia)
			/// </summary>
			ArabicTunisia = 0x21,

			/// <summary>
			/// Culture 9217 / Arabic (Yemen)
			/// </summary>
			ArabicYemen = 0x22,

			/// <summary>
			/// Culture 1069 / Basque
			/// </summary>
			Basque = 0x23,

			/// <summary>
			/// Culture 1059 / Belarusian
			/// </summary>
			Belarusian = 0x24,

			/// <summary>
			/// Culture 1026 / Bulgarian
			/// </summary>
			Bulgarian = 0x25,

			/// <summary>
			/// Culture 1027 / Catalan
			/// </summary>
			Catalan = 0x26,

			/// <summary>
			/// Culture 3076 / Chinese (Hong Kong)
			/// </summary>
			ChineseHongKong = 0x27,

			/// <summary>
			/// Culture 4100 / Chinese (Singapore)
			/// </summary>
			ChineseSingapore = 0x28,

			/// <summary>
			/// Culture 1028 / Chinese (Taiwan)
			/// </summary>
			ChineseTaiwan = 0x29,

			/// <summary>
			/// Culture 1050 / Croatian
			/// </summary>
			Croatian = 0x2A,

			/// <summary>
			/// Culture 2067 / Dutch (Belgium)
			/// </summary>
			DutchBelgium = 0x2B,

			/// <summary>
			/// Culture 3081 / English (Australia)
			/// </summary>
			EnglishAustralia = 0x2C,

			/// <summary>
			/// Culture 10249 / English (Belize)
			/// </summary>
			EnglishBelize = 0x2D,

			/// <summary>
			/// Culture 4105 / English (Canada)
			/// </summary>
			EnglishCanada = 0x2E,

			/// <summary>
			/// Culture 6153 / English (Ireland)
			/// </summary>
			EnglishIreland = 0x2F,

			/// <summary>
			/// Culture 8201 / English (Jamaica)
			/// </summary>
			EnglishJamaica = 0x30,

			/// <summary>
			/// Culture 5129 / English (New Zealand)
			/// </summary>
			EnglishNewZealand = 0x31,

			/// <summary>
			/// Culture 7177 / English (South Africa)
			/// </summary>
			EnglishSouthAfrica = 0x32,

			/// <summary>
			/// Culture 11273 / English (Trinidad)
			/// </summary>
			EnglishTrinidad = 0x33,

			/// <summary>
			/// Culture 2057 / English (United Kingdom)
			/// </summary>
			EnglishUnitedKingdom = 0x34,

			/// <summary>
			/// Culture 1033 / English (United States)
			/// </summary>
			EnglishUnitedStates = 0x35,

			/// <summary>
			/// Culture 1061 / Estonian
			/// </summary>
			Estonian = 0x36,

			/// <summary>
			/// Culture 1065 / Farsi
			/// </summary>
			Farsi = 0x37,

			/// <summary>
			/// Culture 1035 / Finnish
			/// </summary>
			Finnish = 0x38,

			/// <summary>
			/// Culture 1080 / Faeroese
			/// </summary>
			Faeroese = 0x39,

			/// <summary>
			/// Culture 2060 / French (Belgium)
			/// </summary>
			FrenchBelgium = 0x3A,

			/// <summary>
			/// Culture 3084 / French (Canada)
			/// </summary>
			FrenchCanada = 0x3B,

			/// <summary>
			/// Culture 5132 / French (Luxembourg)
			/// </summary>
			FrenchLuxembourg = 0x3C,

			/// <summary>
			/// Culture 4108 / French (Switzerland)
			/// </summary>
			FrenchSwitzerland = 0x3D,

			/// <summary>
			/// Culture 1084 / Gaelic (Scotland)
			/// </summary>
			GaelicScotland = 0x3E,

			/// <summary>
			/// Culture 3079 / German (Austria)
			/// </summary>
			GermanAustrian = 0x3F,

			/// <summary>
			/// Culture 5127 / German (Lichtenstein)
			/// </summary>
			GermanLichtenstein = 0x40,

			/// <summary>
			/// Culture 4103 / German (Luxembourg)
			/// </summary>
			GermanLuxembourg = 0x41,

			/// <summary>
			/// Culture 2055 / German (Switzerland)
			/// </summary>
			GermanSwitzerland = 0x42,

			/// <summary>
			/// Culture 1032 / Greek
			/// </summary>
			Greek = 0x43,

			/// <summary>
			/// Culture 1037 / Hebrew
			/// </summary>
			Hebrew = 0x44,

			/// <summary>
			/// Culture 1081 / Hindi
			/// </summary>
			Hindi = 0x45,

			/// <summary>
			/// Culture 1039 / Icelandic
			/// </summary>
			Icelandic = 0x46,

			/// <summary>
			/// Culture 1057 / Indonesian
			/// </summary>
			Indonesian = 0x47,

			/// <summary>
			/// Culture 2064 / Italian (Switzerland)
			/// </summary>
			ItalianSwitzerland = 0x48,

			/// <summary>
			/// Culture 1041 / Japanese
			/// </summary>
			Japanese = 0x49,

			/// <summary>
			/// Culture 1042 / Korean
			/// </summary>
			Korean = 0x4A,

			/// <summary>
			/// Culture 1063 / Lithuanian
			/// </summary>
			Lithuanian = 0x4B,

			/// <summary>
			/// Culture 1071 / Macedonian
			/// </summary>
			Macedonian = 0x4C,

			/// <summary>
			/// Culture 1086 / Malay (Malaysia)
			/// </summary>
			MalayMalaysia = 0x4D,

			/// <summary>
			/// Culture 1082 / Maltese
			/// </summary>
			Maltese = 0x4E,

			/// <summary>
			/// Culture 1046 / Portuguese (Brazil)
			/// </summary>
			PortugueseBrazil = 0x4F,

			/// <summary>
			/// Culture 1047 / Raeto-Romance
			/// </summary>
			RaetoRomance = 0x50,

			/// <summary>
			/// Culture 1048 / Romanian
			/// </summary>
			Romanian = 0x51,

			/// <summary>
			/// Culture 2072 / Romanian (Moldova)
			/// </summary>
			RomanianMoldova = 0x52,

			/// <summary>
			/// Culture 2073 / Russian (Moldova)
			/// </summary>
			RussianMoldova = 0x53,

			/// <summary>
			/// Culture 3098 / Serbian (Cyrillic)
			/// </summary>
			SerbianCyrillic = 0x54,

			/// <summary>
			/// Culture 1074 / Setsuana
			/// </summary>
			Setsuana = 0x55,

			/// <summary>
			/// Culture 1060 / Slovenian
			/// </summary>
			Slovenian = 0x56,

			/// <summary>
			/// Culture 1051 / Slovak
			/// </summary>
			Slovak = 0x57,

			/// <summary>
			/// Culture 1070 / Sorbian
			/// </summary>
			Sorbian = 0x58,

			/// <summary>
			/// Culture 11274 / Spanish (Argentina)
			/// </summary>
			SpanishArgentina = 0x59,

			/// <summary>
			/// Culture 16394 / Spanish (Bolivia)
			/// </summary>
			SpanishBolivia = 0x5A,

			/// <summary>
			/// Culture 13322 / Spanish (Chile)
			/// </summary>
			SpanishChile = 0x5B,

			/// <summary>
			/// Culture 9226 / Spanish (Colombia)
			/// </summary>
			SpanishColumbia = 0x5C,

			/// <summary>
			/// Culture 5130 / Spanish (Costa Rica)
			/// </summary>
			SpanishCostaRica = 0x5D,

			/// <summary>
			/// Culture 7178 / Spanish (Dominican Republic)
			/// </summary>
			SpanishDominicanRepublic = 0x5E,

			/// <summary>
			/// Culture 12298 / Spanish (Ecuador)
			/// </summary>
			SpanishEcuador = 0x5F,

			/// <summary>
			/// Culture 4106 / Spanish (Guatemala)
			/// </summary>
			SpanishGuatemala = 0x60,

			/// <summary>
			/// Culture 18442 / Spanish (Honduras)
			/// </summary>
			SpanishHonduras = 0x61,

			/// <summary>
			/// Culture 2058 / Spanish (Mexico)
			/// </summary>
			SpanishMexico = 0x62,

			/// <summary>
			/// Culture 19466 / Spanish (Nicaragua)
			/// </summary>
			SpanishNicaragua = 0x63,

			/// <summary>
			/// Culture 6154 / Spanish (Panama)
			/// </summary>
			SpanishPanama = 0x64,

			/// <summary>
			/// Culture 10250 / Spanish (Peru)
			/// </summary>
			SpanishPeru = 0x65,

			/// <summary>
			/// Culture 20490 / Spanish (Puerto Rico)
			/// </summary>
			SpanishPuertoRico = 0x66,

			/// <summary>
			/// Culture 15370 / Spanish (Paraguay)
			/// </summary>
			SpanishParaguay = 0x67,

			/// <summary>
			/// Culture 17418 / Spanish (El Salvador)
			/// </summary>
			SpanishElSalvador = 0x68,

			/// <summary>
			/// Culture 14346 / Spanish (Uruguay)
			/// </summary>
			SpanishUruguay = 0x69,

			/// <summary>
			/// Culture 8202 / Spanish (Venezuela)
			/// </summary>
			SpanishVenezuela = 0x6A,

			/// <summary>
			/// Culture 1072 / Sutu
			/// </summary>
			Sutu = 0x6B,

			/// <summary>
			/// Culture 2077 / Swedish (Finland)
			/// </summary>
			SwedishFinland = 0x6C,

			/// <summary>
			/// Culture 1054 / Thai
			/// </summary>
			Thai = 0x6D,

			/// <summary>
			/// Culture 1055 / Turkish
			/// </summary>
			Turkish = 0x6E,

			/// <summary>
			/// Culture 1073 / Tsonga
			/// </summary>
			Tsonga = 0x6F,

			/// <summary>
			/// Culture 1058 / Ukranian
			/// </summary>
			Ukranian = 0x70,

			/// <summary>
			/// Culture 1056 / Urdu
			/// </summary>
			UrduPakistan = 0x71,

			/// <summary>
			/// Culture 1066 / Vietnamese
			/// </summary>
			Vietnamese = 0x72,

			/// <summary>
			/// Culture 1076 / Xhosa
			/// </summary>
			Xhosa = 0x73,

			/// <summary>
			/// Culture 1085 / Yiddish
			/// </summary>
			Yiddish = 0x74,

			/// <summary>
			/// Culture 1077 / Zulu
			/// </summary>
			Zulu = 0x75,

			/// <summary>
			/// value = 118
			/// </summary>
			SwedishCasual = 0x76,
			/// <summary>
			/// value = 119
			/// </summary>
			EnglishCasual = 0x77,
		}

		/// <summary>
		/// Implicit values: Table is 0 and Document is 1.
		/// </summary>
		[Obsolete("Deprecated, use QuavoZa.Utils.Excel.SheetTypeEnum instead")]
		public enum SheetTypeEnum
	{
			/// <summary>
			/// Data sheet for import to tables
			/// </summary>
			Table,
			/// <summary>
			/// Universal form sheet
			/// </summary>
			Document
	}

	/// <summary>
	/// There is no zero member, so default(WideAccountRoleEnum) matches no named value.
	/// </summary>
	[Obsolete]
	public enum WideAccountRoleEnum
	{
		SystemOwner = 1,
		/// <summary>
		/// Implicitly 2, following SystemOwner = 1.
		/// </summary>
		TechnicalOwner
	}
	/// <summary>
	/// Internal, so it is not visible outside this assembly. Values start at 1, leaving 0 unnamed.
	/// </summary>
	internal enum MessageAddressingEnum
	{
		Role = 1,
		SystemUserAndKey,
		GlobalUserID
	}

	/// <summary>
	/// Implicit values, so Live is 0 and is the default.
	/// </summary>
	public enum HostingModeEnum
	{
			/// <summary>
			/// Running in the live environment
			/// </summary>
			Live,
			/// <summary>
			/// Open environment. May be used for demo mode, development, open source projects etc
			/// </summary>
			Open,
			/// <summary>
			/// Running on Platinum
			/// </summary>
			Platinum
	};
}
