/*
 * Builds the requests sent over a session. Each request holds a scheme-style URI string, a header
 * dictionary and a body dictionary, which can be serialized through NZJson.ObjectToJson as a
 * positional list or further encoded to Base64. The static factories check their arguments and
 * then fill the body from fixed key constants. The values come from NZCore.instance configuration,
 * NZSystemInternal.instance and the passed account or auth data, and each request is wrapped
 * through the two-argument constructor, so its header starts empty. Every factory with a try block
 * logs a thrown exception through NZDebug.Exception and returns null, which is also its answer to
 * rejected input. LoginRequest picks one login factory, and the transaction number can be written
 * into the header through its setter at any time after construction.
 */
using GalraLin.Common;
using GalraLin.SDK;
using System;
using System.Collections.Generic;

namespace GalraLin.Internal {
    /// <summary>
    /// Sealed. Its fields change after construction only through the transactionNo setter, since
    /// uri, header and body expose getters only, but the dictionaries those getters return stay
    /// mutable by any holder.
    /// </summary>
    public sealed class NZSessionRequest {
        /// <summary>
        /// URI
        /// </summary>
        public string uri {
            get { return this._uri; }
        }
        /// <summary>
        /// Set once in either constructor; nothing in this class reassigns it.
        /// </summary>
        private string _uri;

        /// <summary>
        /// Header
        /// </summary>
        public Dictionary<string, object> header {
            get { return this._header; }
        }
        /// <summary>
        /// This is the same dictionary the header getter returns, so entries added by callers or by
        /// transactionNo all reach RequestString. The three-argument constructor can leave it null,
        /// and the transactionNo setter handles that case.
        /// </summary>
        private Dictionary<string, object> _header;

        /// <summary>
        /// Body
        /// </summary>
        public Dictionary<string, object> body {
            get { return this._body; }
        }
        /// <summary>
        /// Filled by the factory that built the request. It may hold nested dictionaries and lists,
        /// which go to the serializer as they are.
        /// </summary>
        private Dictionary<string, object> _body;

        /// <summary>
        /// 트랜잭션 번호
        /// </summary>
        private static readonly string keyTransactionNo = "txNo";
        /// <summary>
        /// Reads and writes the header entry under keyTransactionNo, so the number travels beside
        /// the body, not inside it. The getter returns 0 when the header is missing or lacks the
        /// key, so an unset number and an explicit 0 read the same. Example: setting 7 on a fresh
        /// request leaves the header as { txNo: 7 }, and setting 9 afterwards leaves { txNo: 9 }.
        /// </summary>
        public int transactionNo {
            set {
                // Only the three-argument constructor can leave the header null; allocating here
                // keeps the indexer write below from throwing.
                if (this._header == null)
                    this._header = new Dictionary<string, object>();
                if (this._header.ContainsKey(NZSessionRequest.keyTransactionNo))
                    this._header.Remove(NZSessionRequest.keyTransactionNo);
                this._header[NZSessionRequest.keyTransactionNo] = value;
            }
            get {
                if (this._header != null && this._header.ContainsKey(NZSessionRequest.keyTransactionNo))
                    return (int)_header[NZSessionRequest.keyTransactionNo];
                return 0;
            }
        }

        //----------------------------------------------
        // Key Value

        /// <summary>
        /// 단말 시리얼 번호 키
        /// </summary>
        private static readonly string keySerialNo = "serialNo";

        /// <summary>
        /// IDP ID 키
        /// </summary>
        private static readonly string keyIdpId = "idpId";

        /// <summary>
        /// 어세스 토큰 키
        /// </summary>
        private static readonly string keyAccessToken = "accessToken";

        /// <summary>
        /// Valrinor Access Token 키
        /// </summary>
        private static readonly string keyZAT = "zat";

        /// <summary>
        /// 로그인 타입
        /// </summary>
        private static readonly string keyLoginType = "loginType";

        /// <summary>
        /// 로그인 타입 : 자동
        /// </summary>
        private static readonly string keyLoginType_Auto = "auto";

        /// <summary>
        /// 로그인 타입 : 수동
        /// </summary>
        private static readonly string keyLoginType_Manual = "manual";

        /// <summary>
        /// 애플 개인 공개키 URL
        /// </summary>
        private static readonly string keyPublicKeyUrl = "publicKeyUrl";

        /// <summary>
        /// 애플 서명 정보
        /// </summary>
        private static readonly string keySignature = "signature";

        /// <summary>
        /// 애플 솔트
        /// </summary>
        private static readonly string keySalt = "salt";

        /// <summary>
        /// 애플 타임스탬프
        /// </summary>
        private static readonly string keyTimestamp = "timestamp";

        /// <summary>
        /// 애플 번들 아이디
        /// </summary>
        private static readonly string keyBundleId = "bundleId";

        /// <summary>
        /// GSP 앱 아이디
        /// </summary>
        private static readonly string keyGspAppId = "gspAppId";

        /// <summary>
        /// GSP 앱 시크릿
        /// </summary>
        private static readonly string keyGspAppSecret = "gspAppSecret";

        /// <summary>
        /// Oculus App 아이디
        /// </summary>
        private static readonly string keyOculusAppId = "oculusAppId";

        /// <summary>
        /// Oculus App 시크릿
        /// </summary>
        private static readonly string keyOculusAppSecret = "oculusAppSecret";

        /// <summary>
        /// Oculus nonce
        /// </summary>
        private static readonly string keyNonce = "nonce";

        // credentials
        /// <summary>
        /// 앱 아이디
        /// </summary>
        private static readonly string keyAppId = "appId";

        /// <summary>
        /// 앱 비밀키
        /// </summary>
        private static readonly string keyAppSecret = "appSecret";

        /// <summary>
        /// 앱 버전 키
        /// </summary>
        private static readonly string keyAppVer = "appVer";

        /// <summary>
        /// SDK 버전 키
        /// </summary>
        private static readonly string keySdkVer = "sdkVer";

        /// <summary>
        /// OS 종류 키
        /// </summary>
        private static readonly string keyOS = "os";

        /// <summary>
        /// 마켓 종류 키
        /// </summary>
        private static readonly string keyMarket = "market";

        /// <summary>
        /// 사용자 언어 키
        /// </summary>
        private static readonly string keyLanguage = "lang";

        /// <summary>
        /// 국가 키
        /// </summary>
        private static readonly string keyCountry = "country";

        /// <summary>
        /// 단말 ID 키
        /// </summary>
        private static readonly string keyDeviceId = "deviceId";

        /// <summary>
        /// 통신사 키
        /// </summary>
        private static readonly string keyTelecom = "telecom";

        /// <summary>
        /// 단말 모델 키
        /// </summary>
        private static readonly string keyDeviceModel = "deviceModel";

        /// <summary>
        /// OS 버전 키
        /// </summary>
        private static readonly string keyOSVer = "osVer";

        /// <summary>
        /// 네트워크 종류 키
        /// </summary>
        private static readonly string keyNetwork = "network";

        // coupon.
        /// <summary>
        /// 플레이어 아이디 키
        /// </summary>
        private static readonly string keyPlayerId = "playerId";

        /// <summary>
        /// 쿠폰 코드 키
        /// </summary>
        private static readonly string keyCouponCode = "couponCode";

        // infodesk
        /// <summary>
        /// 단말 닉네임
        /// </summary>
        private static readonly string keyDeviceNick = "deviceNick";

        /// <summary>
        /// 수정 유저
        /// </summary>
        private static readonly string keyModUser = "modUser";

        // leaderboard
        /// <summary>
        /// 리더보드 ID 키
        /// </summary>
        private static readonly string keyLeaderboardId = "leaderboardId";

        /// <summary>
        /// 점수 키
        /// </summary>
        private static readonly string keyScore = "score";

        /// <summary>
        /// 순위검색 시 플레이어 ID 키
        /// </summary>
        private static readonly string keyKey = "key";

        /// <summary>
        /// 순위목록 검색 시작 순위 키
        /// </summary>
        private static readonly string keyBeginRanking = "fromRank";

        /// <summary>
        /// 순위목록 검색 종료 순위 키
        /// </summary>
        private static readonly string keyEndRanking = "toRank";

        // log
        /// <summary>
        /// 로그 코드 키
        /// </summary>
        private static readonly string keyCode = "code";

        /// <summary>
        /// 태그1 키
        /// </summary>
        private static readonly string keyTag1 = "tag1";

        /// <summary>
        /// 태그2 키
        /// </summary>
        private static readonly string keyTag2 = "tag2";

        /// <summary>
        /// 로그 내용 키
        /// </summary>
        private static readonly string keyLogBody = "logBody";

        // event log
        private static readonly string keyEventId = "eventId";
        /// <summary>
        /// Added by EventLogRequest only when the caller supplies event data, so this key may be
        /// absent from that body.
        /// </summary>
        private static readonly string keyEventData = "eventData";

        // presence
        /// <summary>
        /// 요청 순서 키
        /// </summary>
        private static readonly string keySequence = "seq";

        /// <summary>
        /// 요청 주기 키
        /// </summary>
        private static readonly string keyHeartbeatInterval = "heartbeatIntervals";

        // profile
        /// <summary>
        /// 필드 목록 키
        /// </summary>
        private static readonly string keyFields = "fields";

        /// <summary>
        /// 플레이어 ID 목록 키
        /// </summary>
        private static readonly string keyPlayerIds = "playerIds";

        /// <summary>
        /// IDP 코드 키
        /// </summary>
        private static readonly string keyIdpCode = "idpCode";

        /// <summary>
        /// IDP ID 목록 키
        /// </summary>
        private static readonly string keyIdpIds = "idpIds";

        /// <summary>
        /// 사용자 정의 속성 키
        /// </summary>
        private static readonly string keyCustomProperty = "customProperty";

        /// <summary>
        /// 약관 동의속성 키
        /// </summary>
        private static readonly string keyAgreement = "agreement";

        // delivery
        /// <summary>
        /// 수신자 ID
        /// </summary>
        private static readonly string keyReceiverId = "receiverId";

        /// <summary>
        /// 메시지 ID 목록 키
        /// </summary>
        private static readonly string keyMessageIds = "messageIds";

        /// <summary>
        /// 메시지 박스 ID
        /// </summary>
        private static readonly string keyMessageBoxId = "messageBoxId";

        /// <summary>
        /// 로드 개수
        /// </summary>
        private static readonly string keyCount = "count";

        /// <summary>
        /// 다음 페이지 참조 키
        /// </summary>
        private static readonly string keyNextPageKey = "nextPageKey";

        /// <summary>
        /// 메시지 상태
        /// </summary>
        private static readonly string keyStates = "states";

        //----------------------------------------------

        internal NZSessionRequest(string uri, Dictionary<string, object> header, Dictionary<string, object> body) {
            // Keeps the caller's dictionaries by reference. Later edits by the caller, or the
            // transactionNo setter writing into this header, are seen on both sides. A null header
            // is accepted here and handled by transactionNo.
            this._uri = uri;
            this._header = header;
            this._body = body;
        }

        /// <summary>
        /// Every factory in this class uses this constructor, so each request gets its own empty
        /// header. Header entries added later, including transactionNo, start from a clean
        /// dictionary.
        /// </summary>
        internal NZSessionRequest(string uri, Dictionary<string, object> body) {
            this._uri = uri;

            // 헤더 추가
            this._header = new Dictionary<string, object>();

            // The body is stored by reference, as in the other constructor, so later edits by the
            // factory's caller to a passed-in list or dictionary inside it still show up.
            this._body = body;
        }

        /// <summary>
        /// Request String 리턴
        /// </summary>
        public string RequestString() {
            List<object> request = new List<object>();
            request.Add(this._uri);
            request.Add(this._header);
            request.Add(this._body);

            // A null header or body still occupies its slot in the list; how it is written out is
            // left to NZJson.ObjectToJson.
            return NZJson.ObjectToJson(request);
        }

        /// <summary>
        /// 인코딩된 Request String 리턴
        /// </summary>
        public string EncodedRequestString() {
            // Serializes first, then encodes the text to UTF-8 bytes and those bytes to Base64,
            // which limits the result to letters, digits, +, / and = padding. Example: "AB"
            // becomes bytes 0x41 0x42 and then "QUI=". In general n bytes become 4 × ceil(n / 3)
            // characters, so a 100-byte request yields 136 characters.
            string requestString = this.RequestString();
            // Characters outside ASCII take two to four bytes each in UTF-8, so the Base64 length
            // follows the byte count, not the string length.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(requestString);
            return System.Convert.ToBase64String(bytes);
        }

        public override string ToString() {
            // Produces a keyed object with uri, header and body names instead of RequestString's
            // positional list. The braces, quotes and commas are assembled by hand; only header
            // and body go through NZJson.ObjectToJson, while uri is placed between quotes as it
            // stands.
            return "{" +
                $"\"uri\":\"{uri}\"," +
                $"\"header\":{NZJson.ObjectToJson(header)}," +
                $"\"body\":{NZJson.ObjectToJson(body)}" +
                "}";
        }

        /// <summary>
        /// 로그인 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest LoginRequest(NZAccount account, NZAuthData authData) {
            // An invalid account ends the dispatch before the auth data is examined, so even valid
            // auth data yields no ZAT login without a valid account.
            if (account == null || account.IsValid() == false) {
                return null;
            }

            // ZAT 로그인 요청
            if (authData != null && authData.IsValid()) {
                return NZSessionRequest.ZATLoginRequest(authData, true);
            }

            // Device 로그인 요청
            if (account.idpCode.Equals(NZAccount.NZIdpCode.Device)) {
                // The provider branches are tried in this order with Equals on idpCode, and the
                // first match returns. Each passes autoLogin false, so every provider login built
                // through this method carries loginType "manual".
                return NZSessionRequest.DeviceLoginRequest(account, false);
            }

            // Facebook 로그인 요청
            if (account.idpCode.Equals(NZAccount.NZIdpCode.Facebook)) {
                return NZSessionRequest.FacebookLoginRequest(account, false);
            }

            // Apple Gamecenter 로그인 요청
            if (account.idpCode.Equals(NZAccount.NZIdpCode.AppleGameCenter)) {
                return NZSessionRequest.AppleGameCenterLoginRequest(account, false);
            }

            // GSP 로그인 요청
            if (account.idpCode.Equals(NZAccount.NZIdpCode.GSP)) {
                return NZSessionRequest.GSPLoginRequest(account, false);
            }

            // Steam 로그인 요청
            if (account.idpCode.Equals(NZAccount.NZIdpCode.Steam)) {
                return NZSessionRequest.SteamLoginRequest(account, false);
            }

            // Oculus 로그인 요청
            if (account.idpCode.Equals(NZAccount.NZIdpCode.Oculus)) {
                return NZSessionRequest.OculusLoginRequest(account, false);
            }

            // An idpCode that none of the six branches matches gives null, the same answer as an
            // invalid account.
            return null;
        }

        /// <summary>
        /// ZAT 로그인 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest ZATLoginRequest(NZAuthData authData, bool autoLogin) {
            // The try covers the argument check and every body Add. Any exception, such as one
            // thrown while reading NZCore.instance or NZSystemInternal.instance, is logged and
            // turned into null, so callers get the same null for bad input and for a failure.
            try {
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                // Identity comes from the earlier session: player id and ZAT from authData. The
                // provider logins instead send an idpId and an access token, and this body carries
                // neither, nor a serial number.
                string uri = "auth://v2/zat/login";

                Dictionary<string, object> body = new Dictionary<string, object>();
                // The app credentials from configuration come first in every login body. They are
                // read at call time, so a configuration change affects only requests built
                // afterwards.
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);

                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyZAT, authData.valrinorAccessToken);

                // A fixed block of device and environment fields follows, repeated by the other
                // login factories. Here deviceId is the system's own id.
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyLanguage, NZSystemInternal.instance.languageCode);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyTelecom, NZSystemInternal.instance.telecom);
                body.Add(NZSessionRequest.keyDeviceModel, NZSystemInternal.instance.deviceModel);
                body.Add(NZSessionRequest.keyOSVer, NZSystemInternal.instance.osVersion);
                body.Add(NZSessionRequest.keyNetwork, NZSystemInternal.instance.networkType);

                // The two constants are values, not keys: true sends "auto" and false sends
                // "manual".
                body.Add(NZSessionRequest.keyLoginType, autoLogin ? NZSessionRequest.keyLoginType_Auto : NZSessionRequest.keyLoginType_Manual);

                return new NZSessionRequest(uri, body);
            }
            catch(Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// Device 로그인 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest DeviceLoginRequest(NZAccount account, bool autoLogin) {
            try {
                if (account == null || account.IsValid() == false) {
                    return null;
                }

                // The device login carries no idpId; it sends the account's userId under deviceId
                // instead and adds the system serial number under serialNo.
                string uri = "auth://v2/auth/loginValrinorDevice3";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                // account.userId takes the place of NZSystemInternal.instance.deviceId, which the
                // other logins send under this key.
                body.Add(NZSessionRequest.keyDeviceId, account.userId);
                body.Add(NZSessionRequest.keySerialNo, NZSystemInternal.instance.serialNo);
                // The access token comes from the account rather than from earlier auth data, so
                // this request needs no prior session.
                body.Add(NZSessionRequest.keyAccessToken, account.accessToken);

                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyLanguage, NZSystemInternal.instance.languageCode);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyTelecom, NZSystemInternal.instance.telecom);
                body.Add(NZSessionRequest.keyDeviceModel, NZSystemInternal.instance.deviceModel);
                body.Add(NZSessionRequest.keyOSVer, NZSystemInternal.instance.osVersion);
                body.Add(NZSessionRequest.keyNetwork, NZSystemInternal.instance.networkType);

                body.Add(NZSessionRequest.keyLoginType, autoLogin ? NZSessionRequest.keyLoginType_Auto : NZSessionRequest.keyLoginType_Manual);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// Facebook 로그인 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest FacebookLoginRequest(NZAccount account, bool autoLogin) {
            try {
                if (account == null || account.IsValid() == false) {
                    return null;
                }

                // Identity is the account's userId under idpId plus its access token, with the
                // system device id alongside. There is no serialNo entry, unlike the device,
                // Oculus, GSP and Steam logins.
                string uri = "auth://v2/auth/loginFacebook";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                body.Add(NZSessionRequest.keyIdpId, account.userId);
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keyAccessToken, account.accessToken);

                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyLanguage, NZSystemInternal.instance.languageCode);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyTelecom, NZSystemInternal.instance.telecom);
                // The device model is read from NZSystem.deviceModel, as in the Oculus login. Most
                // other factories here read NZSystemInternal.instance.deviceModel.
                body.Add(NZSessionRequest.keyDeviceModel, NZSystem.deviceModel);
                body.Add(NZSessionRequest.keyOSVer, NZSystemInternal.instance.osVersion);
                body.Add(NZSessionRequest.keyNetwork, NZSystemInternal.instance.networkType);

                body.Add(NZSessionRequest.keyLoginType, autoLogin ? NZSessionRequest.keyLoginType_Auto : NZSessionRequest.keyLoginType_Manual);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// Facebook 연동 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest FacebookConnectRequest(NZAccount account, NZAuthData authData) {
            try {
                // Connecting needs both an existing session and a provider account; either one
                // null or invalid gives null.
                if (account == null || account.IsValid() == false || authData == null || authData.IsValid() == false) {
                    return null;
                }

                // The body names the session (player id and ZAT) and the provider identity (idpId
                // and access token) together. It carries none of the device, environment or
                // loginType fields of the login bodies.
                string uri = "auth://v2/auth/connectFacebook";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyZAT, authData.valrinorAccessToken);
                body.Add(NZSessionRequest.keyIdpId, account.userId);
                body.Add(NZSessionRequest.keyAccessToken, account.accessToken);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// Oculus 로그인 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest OculusLoginRequest(NZAccount account, bool autoLogin) {
            try {
                if (account == null || account.IsValid() == false) {
                    return null;
                }

                // Keeps serialNo like the device login and adds, after loginType, three Oculus
                // entries read from the account on top of the shared identity and environment
                // block.
                string uri = "auth://v2/auth/loginOculus";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                body.Add(NZSessionRequest.keyIdpId, account.userId);      // UserID
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keySerialNo, NZSystemInternal.instance.serialNo);
                body.Add(NZSessionRequest.keyAccessToken, account.accessToken);  // Nonce

                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyLanguage, NZSystemInternal.instance.languageCode);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyTelecom, NZSystemInternal.instance.telecom);
                body.Add(NZSessionRequest.keyDeviceModel, NZSystem.deviceModel);
                body.Add(NZSessionRequest.keyOSVer, NZSystemInternal.instance.osVersion);
                body.Add(NZSessionRequest.keyNetwork, NZSystemInternal.instance.networkType);

                body.Add(NZSessionRequest.keyLoginType, autoLogin ? NZSessionRequest.keyLoginType_Auto : NZSessionRequest.keyLoginType_Manual);

                // Oculus
                body.Add(NZSessionRequest.keyNonce, account.nonce);
                // The Oculus app id and secret are read from the account object rather than from
                // NZCore.instance configuration.
                body.Add(NZSessionRequest.keyOculusAppId, account.oculusAppId);
                body.Add(NZSessionRequest.keyOculusAppSecret, account.oculusAppSecret);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// Apple Gamecenter 로그인 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest AppleGameCenterLoginRequest(NZAccount account, bool autoLogin) {
            try {
                if (account == null || account.IsValid() == false) {
                    return null;
                }

                // No access token is sent. The account's publicKeyUrl, signature, salt and
                // timestamp, together with the bundleId from NZSystemInternal.instance, form the
                // credentials, and loginType comes last.
                string uri = "auth://v2/auth/loginAppleGameCenter";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                body.Add(NZSessionRequest.keyIdpId, account.userId);
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);

                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyLanguage, NZSystemInternal.instance.languageCode);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyTelecom, NZSystemInternal.instance.telecom);
                body.Add(NZSessionRequest.keyDeviceModel, NZSystemInternal.instance.deviceModel);
                body.Add(NZSessionRequest.keyOSVer, NZSystemInternal.instance.osVersion);
                body.Add(NZSessionRequest.keyNetwork, NZSystemInternal.instance.networkType);

                // Apple 로그인용 필드
                body.Add(NZSessionRequest.keyPublicKeyUrl, account.publicKeyUrl);
                body.Add(NZSessionRequest.keySignature, account.signature);
                body.Add(NZSessionRequest.keySalt, account.salt);
                body.Add(NZSessionRequest.keyTimestamp, account.timestamp);
                // bundleId is the only login credential in this body taken from the system rather
                // than from the account.
                body.Add(NZSessionRequest.keyBundleId, NZSystemInternal.instance.bundleId);

                body.Add(NZSessionRequest.keyLoginType, autoLogin ? NZSessionRequest.keyLoginType_Auto : NZSessionRequest.keyLoginType_Manual);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// GSP 로그인 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest GSPLoginRequest(NZAccount account, bool autoLogin) {
            try {
                if (account == null || account.IsValid() == false) {
                    return null;
                }

                // Same entries as the Steam login plus gspAppId and gspAppSecret. As in every
                // provider login that sends one, account.accessToken fills the accessToken key.
                string uri = "auth://v2/auth/loginGSP";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                body.Add(NZSessionRequest.keyIdpId, account.userId);      // UserID
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keySerialNo, NZSystemInternal.instance.serialNo);
                body.Add(NZSessionRequest.keyAccessToken, account.accessToken);  // GSP - ServiceAuthCode

                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyLanguage, NZSystemInternal.instance.languageCode);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyTelecom, NZSystemInternal.instance.telecom);
                body.Add(NZSessionRequest.keyDeviceModel, NZSystemInternal.instance.deviceModel);
                body.Add(NZSessionRequest.keyOSVer, NZSystemInternal.instance.osVersion);
                body.Add(NZSessionRequest.keyNetwork, NZSystemInternal.instance.networkType);

                // GSP
                body.Add(NZSessionRequest.keyGspAppId, account.gspAppId);
                // Both GSP app values are read from the account rather than from NZCore.instance
                // configuration.
                body.Add(NZSessionRequest.keyGspAppSecret, account.gspAppSecret);

                body.Add(NZSessionRequest.keyLoginType, autoLogin ? NZSessionRequest.keyLoginType_Auto : NZSessionRequest.keyLoginType_Manual);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// Steam 로그인 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest SteamLoginRequest(NZAccount account, bool autoLogin) {
            try {
                if (account == null || account.IsValid() == false) {
                    return null;
                }

                // Same layout as the GSP body without the two gsp entries. No Steam-specific key
                // exists, so the Steam identity reaches the body only through the account's userId
                // and accessToken.
                string uri = "auth://v2/auth/loginSteam";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                body.Add(NZSessionRequest.keyIdpId, account.userId);      // UserID
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keySerialNo, NZSystemInternal.instance.serialNo);
                body.Add(NZSessionRequest.keyAccessToken, account.accessToken);  // Steam - SteamID

                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyLanguage, NZSystemInternal.instance.languageCode);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyTelecom, NZSystemInternal.instance.telecom);
                body.Add(NZSessionRequest.keyDeviceModel, NZSystemInternal.instance.deviceModel);
                body.Add(NZSessionRequest.keyOSVer, NZSystemInternal.instance.osVersion);
                body.Add(NZSessionRequest.keyNetwork, NZSystemInternal.instance.networkType);

                body.Add(NZSessionRequest.keyLoginType, autoLogin ? NZSessionRequest.keyLoginType_Auto : NZSessionRequest.keyLoginType_Manual);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// ZAT 로그아웃 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest ZATLogoutRequest(NZAuthData authData) {
            try {
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                // Ends a session by naming it through player id and ZAT. The body carries app
                // credentials, version fields, os, market and the device id, but no country,
                // language, telecom or loginType.
                string uri = "auth://v2/zat/logout";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                // The device id here comes from NZSystem.deviceId, whereas the refresh request
                // reads NZSystemInternal.instance.deviceId.
                body.Add(NZSessionRequest.keyDeviceId, NZSystem.deviceId);
                body.Add(NZSessionRequest.keyZAT, authData.valrinorAccessToken);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// ZAT 갱신 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest ZATRefreshRequest(NZAuthData authData) {
            try {
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                // Holds the same set of entries as the logout body, added in a different order and
                // with the device id read from NZSystemInternal.instance.
                string uri = "auth://v2/zat/refreshToken";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppSecret, NZCore.instance.configuration.appSecret);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyZAT, authData.valrinorAccessToken);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 쿠폰 코드 사용 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest UseCouponRequest(string couponCode) {
            try {
                // string.IsNullOrEmpty rejects both null and "", but a code made only of spaces
                // passes and is sent unchanged.
                if (string.IsNullOrEmpty(couponCode)) {
                    // 쿠폰 코드 없음
                    return null;
                }

                // No auth data is taken; the player comes from NZCore.instance.localPlayer, and
                // the appSecret that login bodies carry is not sent.
                string uri = "coupon://v2/coupon/useForApp";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);
                body.Add(NZSessionRequest.keyCouponCode, couponCode);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 인포 데스크 서비스 URL 정보 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest InfodeskRequest() {
            try {
                // Takes no arguments and has no validation step, so null comes back only from an
                // exception while reading configuration or system values. No player identity is
                // sent, only app, version, platform, market, language and device.
                string uri = "infodesk://v2/getAppClient";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyAppVer, NZCore.instance.configuration.appVersion);
                body.Add(NZSessionRequest.keySdkVer, NZUnity.sdkVersion);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyLanguage, NZSystemInternal.instance.languageCode);
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 단말 등록 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest registerWhitelistRequest(NZAuthData authData, string deviceNickname) {
            try {
                // Both a valid session and a non-empty nickname are required; the nickname is sent
                // exactly as given.
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                if (string.IsNullOrEmpty(deviceNickname)) {
                    return null;
                }

                // Registers this device under the given nickname; the session's player id is sent
                // under modUser, not playerId.
                string uri = "infodesk://v2/registerWhitelist";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keyDeviceNick, deviceNickname);
                body.Add(NZSessionRequest.keyModUser, authData.playerId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 점수 보고 요청 Request 생성자
        /// </summary>
        /// <param name="authData">인증 데이터</param>
        /// <param name="leaderboardId">리더보드의 ID</param>
        /// <param name="score">점수</param>
        public static NZSessionRequest ReportScoreRequest(NZAuthData authData, string leaderboardId, long score) {
            try {
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                string uri = "leaderboard://v3/leaderboard/reportScore";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyLeaderboardId, leaderboardId);
                // score is a long and is boxed into the object-valued body as such, so a value
                // like 1500000000000 keeps its full 64-bit range.
                body.Add(NZSessionRequest.keyScore, score);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 사용자 정의 속성값 제출 요청 Request 생성자
        /// </summary>
        /// <param name="authData">인증 데이터</param>
        /// <param name="customProperty">사용자 정의 속성값</param>
        public static NZSessionRequest SetPlayerRequest(NZAuthData authData, Dictionary<string, object> customProperty) {
            try {
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                // Attaches the caller's dictionary by reference under customProperty, alongside
                // player, os and country. A null dictionary is not rejected here, unlike in
                // SaveCustomPropertiesRequest.
                string uri = "leaderboard://v3/leaderboard/setPlayer";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyCustomProperty, customProperty);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 순위 요청 Request 생성자
        /// </summary>
        /// <param name="playerId">순위를 검색할 플레이어의 ID</param>
        /// <param name="leaderboardId">리더보드의 ID</param>
        public static NZSessionRequest GetRankRequest(string playerId, string leaderboardId) {
            try {
                // Takes no auth data, so a rank can be asked for any player id. Neither playerId
                // nor leaderboardId is checked for null.
                string uri = "leaderboard://v3/leaderboard/getRank";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                // The same playerId is written under both key and playerId.
                body.Add(NZSessionRequest.keyKey, playerId);
                body.Add(NZSessionRequest.keyPlayerId, playerId);
                body.Add(NZSessionRequest.keyLeaderboardId, leaderboardId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 순위기록 목록 요청 Request 생성자
        /// </summary>
        /// <param name="leaderboardId">리더보드의 ID</param>
        /// <param name="beginRanking">순위 검색 시작 순위</param>
        /// <param name="endRanking">순위 검색 종료 순위</param>
        public static NZSessionRequest GetRankedScoresRequest(string leaderboardId, int beginRanking, int endRanking) {
            try {
                // Both ranks are passed as given, with no check that beginRanking ≤ endRanking or
                // that either is positive. Example: 1 and 10 become fromRank 1 and toRank 10,
                // names that differ from the parameter names.
                string uri = "leaderboard://v3/leaderboard/getRankedScores";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyBeginRanking, beginRanking);
                body.Add(NZSessionRequest.keyEndRanking, endRanking);
                body.Add(NZSessionRequest.keyLeaderboardId, leaderboardId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 게임로그 저장 요청 Request 생성자
        /// </summary>
        /// <param name="code">로그에 사용하는 코드</param>
        /// <param name="tag1">함께 저장할 게임 로그 태그1</param>
        /// <param name="tag2">함께 저장할 게임 로그 태그2</param>
        /// <param name="logBody">게임로그 저장 내용</param>
        public static NZSessionRequest LogRequest(string code, string tag1, string tag2, Dictionary<string, object> logBody) {
            try {
                // The player comes from NZCore.instance.localPlayer, not from auth data, so the
                // log goes to whichever player is current when this runs.
                string uri = "log://v2/writePlayerLogForApp";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);
                body.Add(NZSessionRequest.keyCode, code);
                // A null tag leaves its key out of the body, while an empty string is still sent.
                // logBody, by contrast, is added even when null.
                if (tag1 != null)
                    body.Add(NZSessionRequest.keyTag1, tag1);
                if (tag2 != null)
                    body.Add(NZSessionRequest.keyTag2, tag2);
                body.Add(NZSessionRequest.keyLogBody, logBody);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 이벤트로그 저장 요청 Request 생성자
        /// </summary>
        /// <param name="eventId">이벤트 ID</param>
        /// <param name="eventData">이벤트 데이터</param>
        public static NZSessionRequest EventLogRequest(string eventId, Dictionary<string, object> eventData) {
            try {
                // Follows the LogRequest pattern with the v3 event endpoint. eventId is always
                // added as a key, even when its value is null.
                string uri = "log://v3/app/writeEventLog";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);
                body.Add(NZSessionRequest.keyEventId, eventId);
                // This null test alone decides presence: null omits eventData, while an empty
                // dictionary is sent as an empty eventData.
                if (eventData != null) 
                    body.Add(NZSessionRequest.keyEventData, eventData);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 게임로그 저장 요청 Request 생성자
        /// </summary>
        /// <param name="logBody">게임로그 저장 내용</param>
        public static NZSessionRequest WriteActionLogRequest(Dictionary<string, object> logBody) {
            try {
                // The caller's fields become the top level of the body rather than a nested
                // logBody entry as in LogRequest.
                string uri = "log://v3/app/writeActionLog";

                // The Dictionary copy constructor makes a shallow copy, so adding appId and
                // playerId leaves the caller's dictionary untouched while nested values stay
                // shared. If logBody already has an appId or playerId key, Add throws and the
                // catch returns null; a null logBody throws here and also gives null.
                Dictionary<string, object> body = new Dictionary<string, object>(logBody);
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 네트워크로그 저장 요청 Request 생성자
        /// </summary>
        /// <param name="logBody">네트워크로그 저장 내용</param>
        public static NZSessionRequest WriteNetworkLogRequest(Dictionary<string, object> logBody) {
            try {
                string uri = "log://v3/app/writeNetworkLog";

                // Same shallow copy and top-level layout as WriteActionLogRequest with a different
                // endpoint; a caller key named appId or playerId makes this return null too.
                Dictionary<string, object> body = new Dictionary<string, object>(logBody);
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 게임라운드로그 저장 요청 Request 생성자
        /// </summary>
        /// <param name="logBody">게임라운드로그 저장 내용</param>
        public static NZSessionRequest WriteRoundLogRequest(Dictionary<string, object> logBody) {
            try {
                string uri = "log://v3/app/writeRoundLog";

                // Round logs follow the same copy-then-add pattern; the caller's keys sit beside
                // appId and playerId at the top level.
                Dictionary<string, object> body = new Dictionary<string, object>(logBody);
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 아이템 로그 저장 요청 Request 생성자
        /// </summary>
        /// <param name="logBody">아이템 로그 저장 내용</param>
        public static NZSessionRequest WriteItemLogRequest(Dictionary<string, object> logBody) {
            try {
                string uri = "log://v3/app/writeItemLog";

                // Item logs use the same copy, so a null or clashing logBody ends in the logged
                // null result.
                Dictionary<string, object> body = new Dictionary<string, object>(logBody);
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 자원 로그 저장 요청 Request 생성자
        /// </summary>
        /// <param name="logBody">자원 로그 저장 내용</param>
        public static NZSessionRequest WriteResourceLogRequest(Dictionary<string, object> logBody) {
            try {
                string uri = "log://v3/app/writeResourceLog";

                // Resource logs are built exactly like the other v3 log writes; only the URI
                // differs.
                Dictionary<string, object> body = new Dictionary<string, object>(logBody);
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 상태 유지 요청 Request 생성자
        /// </summary>
        /// <param name="authData">인증 데이터</param>
        /// <param name="sequence">상태 유지 요청 순서값</param>
        /// <param name="interval">상태 유지 요청 주기</param>
        public static NZSessionRequest HeartbeatRequest(NZAuthData authData, long sequence, long interval) {
            try {
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                // Presence ping. sequence and interval are sent as given under seq and
                // heartbeatIntervals; this class stores neither, so advancing the sequence between
                // beats is up to the caller.
                string uri = "presence://v2/player/heartbeat";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyOS, NZSystemInternal.instance.os);
                body.Add(NZSessionRequest.keyCountry, NZSystemInternal.instance.countryCode);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keySequence, sequence);
                body.Add(NZSessionRequest.keyHeartbeatInterval, interval);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 현재 로그인된 플레이어의 정보 요청 Request 생성자
        /// </summary>
        /// <param name="authData">인증 데이터</param>
        public static NZSessionRequest LocalPlayerRequest(NZAuthData authData) {
            try {
                // Asks for five named fields of the signed-in player. The field names are string
                // literals rather than class constants, so requesting another field means adding a
                // string to this list.
                string uri = "profile://v2/player/getLocal";

                List<string> fields = new List<string>();
                fields.Add("playerId");
                fields.Add("customProperty");
                fields.Add("pushOption");
                fields.Add("secureProperty");
                fields.Add("agreement");

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyFields, fields);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 플레이어 정보 요청 Request 생성자
        /// </summary>
        /// <param name="playerIds">플레이어 ID 목록</param>
        public static NZSessionRequest LoadPlayersRequest(List<string> playerIds) {
            try {
                // A null or empty list gives null before anything is built, so this request never
                // asks for zero players.
                if (playerIds == null || playerIds.Count == 0) {
                    return null;
                }

                string uri = "profile://v2/player/getList";

                List<string> fields = new List<string>();
                fields.Add("playerId");
                fields.Add("customProperty");

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                // The caller's list is stored by reference, so changes made to it before
                // serialization appear in the request. Only playerId and customProperty are
                // requested, fewer than the five fields LocalPlayerRequest asks for.
                body.Add(NZSessionRequest.keyPlayerIds, playerIds);
                body.Add(NZSessionRequest.keyFields, fields);
                
                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// IDP 정보를 이용한 플레이어 정보 요청 Request 생성자
        /// </summary>
        /// <param name="idpCode">IDP 종류 지정</param>
        /// <param name="idpIds">IDP 유저 ID 목록</param>
        public static NZSessionRequest LoadPlayersWithIdpIdsRequest(string idpCode, List<string> idpIds) {
            try {
                // Both the provider code and a non-empty id list are required; the id list is
                // stored by reference as in LoadPlayersRequest.
                if (string.IsNullOrEmpty(idpCode)) {
                    return null;
                }

                if (idpIds == null || idpIds.Count == 0) {
                    return null;
                }

                string uri = "profile://v2/player/getListWithIdpId";

                List<string> fields = new List<string>();
                fields.Add("playerId");
                fields.Add("customProperty");
                // idpId is requested on top of the two fields that LoadPlayersRequest asks for.
                fields.Add("idpId");

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyIdpCode, idpCode);
                body.Add(NZSessionRequest.keyIdpIds, idpIds);
                body.Add(NZSessionRequest.keyFields, fields);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 사용자 정의 속성 저장 요청 Request 생성자
        /// </summary>
        /// <param name="authData">인증 데이터</param>
        /// <param name="customProperties">저장할 사용자 정의 속성</param>
        public static NZSessionRequest SaveCustomPropertiesRequest(NZAuthData authData, Dictionary<string, object> customProperties) {
            try {
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                // Only null is rejected; an empty dictionary passes and is sent as an empty
                // customProperty value.
                if (customProperties == null) {
                    return null;
                }

                // Requires the same valid session as the other write requests and attaches the
                // dictionary by reference.
                string uri = "profile://v2/player/update";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyCustomProperty, customProperties);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 사용자 정의 동의 속성 저장 요청 Request 생성자
        /// </summary>
        /// <param name="authData">인증 데이터</param>
        /// <param name="agreements">저장할 사용자 약관동의 속성</param>
        public static NZSessionRequest SaveAgreementRequest(NZAuthData authData, Dictionary<string, object> agreements) {
            try {
                if (authData == null || authData.IsValid() == false) {
                    return null;
                }

                // Only null is rejected; an empty agreements dictionary is sent as it is under
                // agreement.
                if (agreements == null) {
                    return null;
                }

                string uri = "profile://v2/player/setAgreement";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, authData.playerId);
                body.Add(NZSessionRequest.keyAgreement, agreements);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 프로모션 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest LoadPromotionsRequest(bool isHidden) {
            try {
                // isHidden only swaps the URI between the starting-popup and hidden promotion
                // endpoints; the body of app id, current player and market is identical for both.
                string uri = "promotion://v2/getStartingPopupPromotions";
                if (isHidden == true)
                    uri = "promotion://v2/getHiddenPromotions";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 종료 프로모션 요청 Request 생성자
        /// </summary>
        public static NZSessionRequest LoadEndingPromotionRequest() {
            try {
                // The body matches LoadPromotionsRequest; only the endpoint differs.
                string uri = "promotion://v2/getEndingPopupPromotion";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);
                body.Add(NZSessionRequest.keyMarket, NZCore.instance.configuration.market);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 프로모션 보상 수령 처리 요청 Request 생성자
        /// </summary>
        /// <param name="sequence">받을 보상의 시퀀스</param>
        public static NZSessionRequest ApplyRequest(int sequence) {
            try {
                // sequence is an int here, sent under the same seq key the heartbeat uses for its
                // long counter, with the device id alongside the current player.
                string uri = "promotion://v2/applyPromotion";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyPlayerId, NZCore.instance.localPlayer.playerId);
                body.Add(NZSessionRequest.keyDeviceId, NZSystemInternal.instance.deviceId);
                body.Add(NZSessionRequest.keySequence, sequence);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 인게임 메시지 목록 요청 Request 생성자
        /// </summary>
        /// <param name="messageBoxId">인게임 메시지를 불러올 메시지 박스 ID</param>
        /// <param name="states">인게임 메시지를 불러올 메시지의 상태</param>
        /// <param name="pageKey">인게임 메시지를 불러올 페이지에 대한 참조 키 (최초 시점은 0)</param>
        /// <param name="count">인게임 메시지를 불러올 목록의 개수</param>
        public static NZSessionRequest LoadMessagesRequest(string messageBoxId, NZMessage.NZMessageState states, long pageKey, int count) {
            try {
                // A count of zero or less gives null. pageKey is not checked and is sent as given.
                if (count <= 0) {
                    return null;
                }

                string uri = "delivery://v2/message/getMessages";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyReceiverId, NZCore.instance.localPlayer.playerId);
                // A null or empty box id leaves messageBoxId out of the body instead of sending an
                // empty value.
                if (messageBoxId != null && messageBoxId.Length > 0)
                    body.Add(NZSessionRequest.keyMessageBoxId, messageBoxId);
                body.Add(NZSessionRequest.keyNextPageKey, pageKey);
                body.Add(NZSessionRequest.keyCount, count);

                // Each flag set in states adds its name in the fixed order unread, read, deleted,
                // expired, whatever order the caller combined them in. Example: Read | Unread
                // yields ["unread", "read"]. A value with none of the four flags yields an empty
                // list, which is still added.
                List<string> statesList = new List<string>();
                if ((states & NZMessage.NZMessageState.Unread) != 0) {
                    statesList.Add("unread");
                }
                if ((states & NZMessage.NZMessageState.Read) != 0) {
                    statesList.Add("read");
                }
                if ((states & NZMessage.NZMessageState.Deleted) != 0) {
                    statesList.Add("deleted");
                }
                if ((states & NZMessage.NZMessageState.Expired) != 0) {
                    statesList.Add("expired");
                }
                body.Add(NZSessionRequest.keyStates, statesList);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 인게임 메시지의 전체/읽지 않은 메시지 수 요청 Request 생성자
        /// </summary>
        /// <param name="messageBoxId">인게임 메시지를 불러올 메시지 박스 ID</param>
        public static NZSessionRequest LoadUnreadMessageCountsRequest(string messageBoxId) {
            try {
                // Null is rejected but "" is not: an empty string passes this check and then,
                // through the test below, leaves messageBoxId out of the body.
                if (messageBoxId == null) {
                    return null;
                }

                string uri = "delivery://v2/message/getUnreadMessageCount";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyReceiverId, NZCore.instance.localPlayer.playerId);
                if (messageBoxId != null && messageBoxId.Length > 0)
                    body.Add(NZSessionRequest.keyMessageBoxId, messageBoxId);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 인게임 메시지 읽음 처리 요청 Request 생성자
        /// </summary>
        /// <param name="messages">읽음 처리할 인게임 메시지 목록</param>
        public static NZSessionRequest MarkAsReadMessagesRequest(List<NZMessage> messages) {
            try {
                // A null list gives null, while an empty list builds a request whose messageIds
                // list is empty.
                if (messages == null) {
                    return null;
                }

                List<string> messageIdsList = new List<string>();
                // Only each message's messageId is sent. A null element throws here and the catch
                // returns null, and a message listed twice sends its id twice.
                foreach (var message in messages) {
                    messageIdsList.Add(message.messageId);
                }

                string uri = "delivery://v2/message/markAsRead";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyReceiverId, NZCore.instance.localPlayer.playerId);
                body.Add(NZSessionRequest.keyMessageIds, messageIdsList);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }

        /// <summary>
        /// 인게임 메시지 삭제 처리 요청 Request 생성자
        /// </summary>
        /// <param name="messages">삭제 처리할 인게임 메시지 목록</param>
        public static NZSessionRequest DeleteMessagesRequest(List<NZMessage> messages) {
            try {
                // Same rule as MarkAsReadMessagesRequest: null gives null, an empty list gives an
                // empty messageIds entry.
                if (messages == null) {
                    return null;
                }

                List<string> messageIdsList = new List<string>();
                // The id list is built exactly as for marking read; the two requests differ only
                // in their endpoint.
                foreach (var message in messages) {
                    messageIdsList.Add(message.messageId);
                }

                string uri = "delivery://v2/message/deleteMessages";

                Dictionary<string, object> body = new Dictionary<string, object>();
                body.Add(NZSessionRequest.keyAppId, NZCore.instance.configuration.appId);
                body.Add(NZSessionRequest.keyReceiverId, NZCore.instance.localPlayer.playerId);
                body.Add(NZSessionRequest.keyMessageIds, messageIdsList);

                return new NZSessionRequest(uri, body);
            }
            catch (Exception exception) {
                NZDebug.Exception(exception);
                return null;
            }
        }
    }
}
