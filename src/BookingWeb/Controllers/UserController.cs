/*
 * Handles the account actions of a booking site: password login, a one-time code hand-off between
 * origins, logout, registration, identity-image upload, sub-account listing and saving, profile
 * edits and password recovery. Each action reads or writes the Users set through one BookingDB
 * context held by the controller instance, scoped by ClientId or by the current company's GID.
 * Login and LoginRedirect load a user and then call InitCurrentUser and InitCurrentCompany. An
 * admin supplies its own company data, and a sub-account takes it from its parent row. Login
 * hand-off codes and SMS codes both live in MemoryCache.Default, and every POST action answers
 * with a JSON-serialized response object.
 */
using BookingWeb.DB;
using BookingWeb.Helper;
using BookingWeb.Models;
using Resources;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Web;
using System.Web.Mvc;

namespace BookingWeb.Controllers
{
    public class UserController : BaseController
    {
        /// <summary>
        /// One context per controller instance; actions load entities through it and call
        /// SaveChanges on it, so property changes on a row returned by First are written back
        /// without an explicit update call.
        /// </summary>
        BookingDB bookingDB = new BookingDB();

        #region 账号登录
        [AllowAnonymous]
        [HttpGet]
        public ActionResult Login(string returnUrl)
        {
            // Only hands returnUrl to the view; the POST Login below neither takes nor uses it.
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="mobile"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpPost]
        public ActionResult Login(string mobile, string password, bool? withCode)
        {
            // Checks run in order: a user with this mobile under the current ClientId, password by
            // direct string equality, the account's STATUS equal to the Active enum name, and for
            // a sub-account the parent's STATUS too. Any failure returns Success false. An unknown
            // mobile gets the same MsgFail as a wrong password. The parent lookup uses First,
            // which throws InvalidOperationException when no row matches PARENT_ID.
            RespCommon resp = new RespCommon();
            //根据条件找出账号
            var user = bookingDB.Users.FirstOrDefault(u => u.MOBILE == mobile && u.CLIENT_ID == ClientId);
            if (user != null)
            {
                if (user.PASSWORD == password)
                {
                    //密码和账号都通过验证才可以进入系统
                    //状态启用
                    if (user.STATUS == UserStatus.Active.ToString())
                    {
                        //管理员用户直接进入系统 否则系统检查管理员的使用状态 正常则进入系统 否则提示用户禁用
                        if (user.IS_ADMIN)
                        {
                            //账号登陆信息
                            InitCurrentUser(user);
                            //公司信息
                            InitCurrentCompany(user);
                            resp.Success = true;

                            // With withCode true, Message carries a one-time code instead of text.
                            // The code is a GUID with its dashes removed (32 hex characters). The
                            // cache maps it to mobile, ClientId and the request's Origin header
                            // for five seconds, and LoginRedirect signs in the same user from it.
                            if (withCode.HasValue && withCode.Value)
                            {
                                string code = Guid.NewGuid().ToString().Replace("-", "");
                                resp.Message = code;
                                // The header may be absent and null; it is cached as is, and
                                // LoginRedirect only writes Session["Origin"] when it is
                                // non-empty.
                                string origin = Request.Headers["origin"];
                                //五秒验证时间
                                MemoryCache.Default.Add(new CacheItem(code, new
                                {
                                    mobile = mobile,
                                    clientId = ClientId,
                                    origin = origin
                                }), new CacheItemPolicy() { AbsoluteExpiration = DateTime.Now.AddSeconds(5) });
                            }
                            else
                            {
                                resp.Message = LangLogin.MsgSuccess;
                            }
                        }
                        else
                        {
                            //非admin账号登录 要检查父账号的启用情况
                            var parentUser = bookingDB.Users.First(u => u.GID == user.PARENT_ID);
                            //父帐号启用则可以使用子帐号
                            if (parentUser.STATUS == UserStatus.Active.ToString())
                            {

                                //账号登陆信息
                                InitCurrentUser(user);
                                //公司信息
                                InitCurrentCompany(parentUser);
                                // The session now holds the sub-account as user and its parent as
                                // company. AccountList, AccountSave and ViewIdentifyImg later
                                // scope their queries by that company's GID.
                                resp.Success = true;
                                // Same code hand-off as the admin branch; the cached mobile lets
                                // LoginRedirect rebuild this user and its parent company.
                                if (withCode.HasValue && withCode.Value)
                                {
                                    string code = Guid.NewGuid().ToString().Replace("-", "");
                                    resp.Message = code;
                                    string origin = Request.Headers["origin"];
                                    //五秒验证时间
                                    MemoryCache.Default.Add(new CacheItem(code, new
                                    {
                                        mobile = mobile,
                                        clientId = ClientId,
                                        origin = origin
                                    }), new CacheItemPolicy() { AbsoluteExpiration = DateTime.Now.AddSeconds(5) });
                                }
                                else
                                {
                                    resp.Message = LangLogin.MsgSuccess;
                                }

                            }
                            else
                            {
                                // A disabled parent blocks its sub-account with the same message
                                // as a disabled account of its own.
                                resp.Success = false;
                                resp.Message = LangLogin.MsgAccountDisabled;
                            }
                        }

                    }
                    else
                    {
                        resp.Success = false;
                        resp.Message = LangLogin.MsgAccountDisabled;
                    }
                }
                else
                {
                    resp.Success = false;
                    resp.Message = LangLogin.MsgFail;
                }
            }
            else
            {
                resp.Success = false;
                resp.Message = LangLogin.MsgFail;
            }
            return Json(resp);
        }
        #endregion
        #region 退出
        [AllowAnonymous]
        [HttpGet]
        public ActionResult Logout()
        {
            // Clears only the UserInfo key; Origin is read next and stays in the session.
            Session["UserInfo"] = null;
            var origin = Session["Origin"];
            // A user who arrived through LoginRedirect with an origin goes back to that origin;
            // anyone else goes to the Login page.
            if (origin != null)
            {
                return Redirect(origin.ToString());
            }
            return RedirectToAction("Login");
        }
        #endregion
        #region 跳转登录专用
        /// <summary>
        /// 跳转登录专用
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpGet]
        public ActionResult LoginRedirect(string code)
        {
            // Only a code issued by a withCode login within the last five seconds is found; any
            // other value, expired ones included, sends the browser to Login.
            if (MemoryCache.Default.Contains(code))
            {
                // The cached value is an anonymous object, so dynamic reads its properties at
                // runtime. They are copied into typed strings so the LINQ query below can use
                // them.
                dynamic cacheData = MemoryCache.Default[code];
                string mobile = cacheData.mobile;
                // The client id comes from the cache, so the user is looked up under the client
                // that issued the code rather than the current request's ClientId.
                string clientId = cacheData.clientId;
             
                //同Login
                var user = bookingDB.Users.FirstOrDefault(u => u.MOBILE == mobile && u.CLIENT_ID == clientId);
                // Login checked the password and status before issuing the code; here the user and
                // company are set up directly, with admin and sub-account handled as in Login.
                InitCurrentUser(user);
                //账号登陆信息
                //公司信息
                if (user.IS_ADMIN) InitCurrentCompany(user);
                else
                {
                    var parentUser = bookingDB.Users.First(u => u.GID == user.PARENT_ID);
                    InitCurrentCompany(parentUser);
                }

                //写入origin
                if (!string.IsNullOrEmpty(cacheData.origin)) {
                    // Logout later redirects to this stored origin.
                    Session["Origin"] = cacheData.origin;
                }
               
                return RedirectToAction("Index", "Home");
            }
            else
            {
                return RedirectToAction("Login", "User");
            }
        }
        #endregion


        #region 注册
        [AllowAnonymous]
        [HttpGet]
        public ActionResult Regist()
        {
            return View();
        }

        [AllowAnonymous]
        [HttpPost]
        public JsonResult Regist(UserRegistViewModel viewModel)
        {
            // Order: model validation through ValidData, duplicate mobile within this ClientId,
            // image captcha, then SMS code. A row is created only after all four pass, and each
            // failure returns its own message.
            RespCommon resp = new RespCommon();
            string msg = string.Empty;
            var valid = ValidData(out msg);
            if (valid)
            {
                //手机号已存在
                var user = bookingDB.Users.FirstOrDefault(u => u.MOBILE == viewModel.MOBILE && u.CLIENT_ID == ClientId);
                if (user != null)
                {
                    resp.Success = false;
                    resp.Message = LangReg.MsgUserMobileExist;
                }
                else
                {
                    //检查验证码
                    if (!ValidCaptcha(viewModel.Captcha))
                    {
                        resp.Success = false;
                        resp.Message = LangReg.MsgCaptchaInvalid;
                        return Json(resp);
                    }

                    if(!ValidMobileCode(viewModel.MOBILE, viewModel.MobileCode))
                    {
                        resp.Success = false;
                        resp.Message = LangReg.MsgMobileCodeInvalid;
                        return Json(resp);
                    }


                    //添加用户
                    var newUser = viewModel.AsModel();
                    // The new GID is the key that sub-accounts created in AccountSave store in
                    // PARENT_ID.
                    newUser.GID = Guid.NewGuid().ToString();
                    newUser.REG_TIME = DateTime.Now;
                    // Every self-registered user is an admin, so Login takes company data from
                    // this row itself.
                    newUser.IS_ADMIN = true;
                    newUser.IDENTIFICATION_STATE = UserIdentiState.NotIndent.ToString();

                    newUser.CLIENT_ID = ClientId;
                    newUser.STATUS = UserStatus.Active.ToString();
                    bookingDB.Users.Add(newUser);
                    bookingDB.SaveChanges();
                    resp.Success = true;
                    resp.Message = LangReg.MsgRegistSuccess;
                }
            }
            else
            {
                // valid is false on this branch, so Success is false and the message from
                // ValidData is returned unchanged.
                resp.Success = valid;
                resp.Message = msg;
            }
            return Json(resp);

        }

        #endregion

        #region 身份认证
        [HttpGet]
        public ActionResult Identification()
        {
            // The three flags compare the stored string with enum names and can't be true
            // together; a NotIndent state leaves all three false.
            var user = bookingDB.Users.FirstOrDefault(u => u.GID == CurrentUser.GID);
            ViewBag.Indentified = user.IDENTIFICATION_STATE == UserIdentiState.Indentified.ToString();
            ViewBag.Indentifing = user.IDENTIFICATION_STATE == UserIdentiState.Identifying.ToString();
            ViewBag.Reject = user.IDENTIFICATION_STATE == UserIdentiState.Reject.ToString();
            ViewBag.CompanyCode = user.COMPANY_CODE;
            ViewBag.Address = user.ADDRESS;
            return View();
        }
        /// <summary>
        /// 身份认证提交申请
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult IdentiSubmit(string companyCode, string address)
        {
            RespCommon resp = new RespCommon();
            // Needs an uploaded file plus both non-empty text fields; only the first file in the
            // request is used.
            if (Request.Files.Count > 0 && !string.IsNullOrEmpty(companyCode) && !string.IsNullOrEmpty(address))
            {
                //图片扩展校验
                var name = Request.Files[0].FileName;
                // Lowercasing lets ".JPG" match ".jpg". A file name without an extension yields an
                // empty string, which is not in the list and is rejected.
                var extension = Path.GetExtension(name).ToLower();
                string[] extensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
                if (extensions.Contains(extension))
                {
                    //用GUID保存以防重名覆盖
                    var picName = CurrentUser.GID + extension;
                    // The file is named by the user's GID plus extension. A user with GID "abc"
                    // uploading Photo.PNG saves "abc.png", and a later upload with the same
                    // extension replaces it.
                    var folder = "~/User/Indentification";
                    var servFolder = Server.MapPath(folder);
                    if (!Directory.Exists(servFolder))
                    {
                        Directory.CreateDirectory(servFolder);
                    }
                    // The "~"-rooted relative path is what gets stored in PIC_PATH, so
                    // ViewIdentifyImg can resolve it with Server.MapPath; path is the physical
                    // location the file is written to.
                    var relativePath = folder + "/" + picName;
                    var path = Server.MapPath(folder) + "\\" + picName;

                    Request.Files[0].SaveAs(path);

                    var user = bookingDB.Users.First(u => u.GID == CurrentUser.GID);
                    user.COMPANY_CODE = companyCode;
                    user.ADDRESS = address;
                    user.PIC_PATH = relativePath;
                    // Moves the account into the Identifying state, which the Identification view
                    // reports as in progress.
                    user.IDENTIFICATION_STATE = UserIdentiState.Identifying.ToString();
                    bookingDB.SaveChanges();
                    // Refreshes the session copy so CurrentUser reflects the new identification
                    // fields.
                    InitCurrentUser(user);
                    resp.Success = true;
                    resp.Message = LangIdentification.MsgSubmitIndentSuccess;
                }
                else
                {
                    resp.Success = false;
                    resp.Message = LangIdentification.MsgInvalidImageExt;
                }
            }
            else
            {
                resp.Success = false;
                resp.Message = LangIdentification.MsgInvalidParam;
            }



            return Json(resp);
        }

        [HttpGet]
        public ActionResult ViewIdentifyImg(string uid)
        {
            // Without a uid the caller views their own image.
            if (string.IsNullOrEmpty(uid))
            {
                uid = CurrentUser.GID;
            }
            //只能查看本公司账号的图片
            var companyGid = CurrentCompany.GID;
            // Restricts the lookup to the company row itself or its direct sub-accounts. With
            // company GID "C", only a row whose GID is "C" or whose PARENT_ID is "C" matches;
            // anything else returns 404.
            var user = bookingDB.Users.FirstOrDefault(u => u.GID == uid && (u.GID == companyGid || u.PARENT_ID == companyGid));
            if (user == null)
            {
                return HttpNotFound();
            }
            var path = Server.MapPath(user.PIC_PATH);
            return File(path, "image/*");
        }
        #endregion

        #region 账号列表
        [HttpGet]
        public ActionResult AccountList()
        {
            return View();
        }


        [HttpPost]
        public ActionResult AccountList(int offset, int limit, string sort = "", string order = "")
        {
            var resp = new RespListUser();
            //管理员加子公司账号 查看父账号下的子账号
            var query = bookingDB.Users.Where(u => u.PARENT_ID == CurrentCompany.GID);

            var total = query.Count();
            // Skip needs an ordered query in LINQ to Entities, so rows are ordered by REG_TIME;
            // the sort and order parameters play no part. With offset 20 and limit 10, rows 21 to
            // 30 by registration time are returned, while total counts all matching rows.
            var dolist = query.OrderBy(u => u.REG_TIME).Skip(offset).Take(limit).ToList();

            resp.Total = total;
            resp.Data = dolist.AsListViewModelList();
            return Json(resp);
        }

        #endregion

        #region 账号保存
        [HttpPost]
        public ActionResult AccountSave(SubAccountEditViewModel viewModel)
        {
            // A non-empty GID updates an existing sub-account; an empty or whitespace GID creates
            // one.
            RespCommon resp = new RespCommon();
            string msg = string.Empty;
            var valid = ValidData(out msg);
            if (!valid)
            {
                resp.Success = false;
                resp.Message = msg;
                return Json(resp);
            }

            //手机号已被其他账号使用
            if (MobileUsedByOther(viewModel.MOBILE, viewModel.GID))
            {
                // MobileUsedByOther excludes the row with the submitted GID. An edit that keeps
                // the same mobile is therefore no conflict, while for a new account any existing
                // match under ClientId counts.
                resp.Success = false;
                resp.Message = LangReg.MsgUserMobileExist;
                return Json(resp);
            }

            if (!string.IsNullOrWhiteSpace(viewModel.GID))
            {
                //更新
                var companyGid = CurrentCompany.GID;
                // Filtering on PARENT_ID limits edits to this company's own sub-accounts; First
                // throws if the GID belongs to no such row.
                var user = bookingDB.Users.First(u => u.GID == viewModel.GID && u.PARENT_ID == companyGid);
                viewModel.AsModel(user);
                bookingDB.SaveChanges();
                resp.Success = true;
                resp.Message = LangSubAccount.MsgSaveSuccess;
            }
            else
            {
                //新增
                var user = viewModel.AsModel();
                user.GID = Guid.NewGuid().ToString();
                // IS_ADMIN false makes Login check the parent's status and take company data from
                // the parent; CLIENT_ID and INFO_CLIENT are inherited from the company.
                user.IS_ADMIN = false;
                user.PARENT_ID = CurrentCompany.GID;
                user.CLIENT_ID = CurrentCompany.CLIENT_ID;
                user.REG_TIME = DateTime.Now;
                user.STATUS = UserStatus.Active.ToString();
                user.INFO_CLIENT = CurrentCompany.INFO_CLIENT;
                bookingDB.Users.Add(user);
                bookingDB.SaveChanges();
                resp.Success = true;
                resp.Message = LangSubAccount.MsgAddSuccess;
            }
            return Json(resp);
        }

        #endregion


        #region 修改资料
        /// <summary>
        /// 编辑资料
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult EditInfo()
        {
            var user = bookingDB.Users.First(u => u.GID == CurrentUser.GID);
            return View(user.AsUserEditInfoViewModel());
        }

        /// <summary>
        /// 修改电话号码
        /// </summary>
        /// <param name="newMobile"></param>
        /// <param name="mobileCode"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ChangeMobile(string newMobile, string mobileCode)
        {
            RespCommon resp = new RespCommon();

            // The SMS code must have been issued for the new number, since the cache key is built
            // from newMobile.
            if (!ValidMobileCode(newMobile, mobileCode))
            {
                resp.Success = false;
                resp.Message = LangReg.MsgMobileCodeInvalid;
                return Json(resp);
            }

            //手机号已被其他账号使用
            if (MobileUsedByOther(newMobile, CurrentUser.GID))
            {
                resp.Success = false;
                resp.Message = LangReg.MsgUserMobileExist;
                return Json(resp);
            }

            var user = bookingDB.Users.First(u => u.GID == CurrentUser.GID);
            user.MOBILE = newMobile;
            bookingDB.SaveChanges();
            resp.Success = true;
            resp.Message = LangAll.MsgOptSuccess;
            return Json(resp);
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="newPwd"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ChangePassword(string newPwd)
        {
            RespCommon resp = new RespCommon();
            // Writes newPwd as the stored password of the signed-in user; the session copy is not
            // reloaded here.
            var user = bookingDB.Users.First(u => u.GID == CurrentUser.GID);
            user.PASSWORD = newPwd;
            bookingDB.SaveChanges();
            resp.Success = true;
            resp.Message = LangAll.MsgOptSuccess;
            return Json(resp);
        }

        /// <summary>
        /// 保存基本信息 邮箱，名称，电话
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SaveInfo(string name, string email, string tel)
        {
            RespCommon resp = new RespCommon();
            // All three fields are overwritten, so a null or empty argument clears the stored
            // value.
            var user = bookingDB.Users.First(u => u.GID == CurrentUser.GID);
            user.NAME = name;
            user.EMAIL = email;
            user.TEL = tel;
            bookingDB.SaveChanges();
            resp.Success = true;
            resp.Message = LangAll.MsgOptSuccess;
            return Json(resp);
        }
        #endregion



        #region 验证相关
        //验证验证码
        private bool ValidCaptcha(string captcha)
        {
            // A missing session value means failure. Otherwise the comparison ignores case, so
            // "aB3X" matches a stored "Ab3x".
            if (Session["ValidateCode"] != null)
            {
                string code = Session["ValidateCode"].ToString();
                return code.ToLower() == captcha.ToLower();
            }
            return false;
        }

        //手机号已被本客户端的其他账号使用
        private bool MobileUsedByOther(string mobile, string gid)
        {
            // Counts only accounts under the current ClientId, excluding the row whose GID equals
            // gid.
            return bookingDB.Users.Any(u => u.MOBILE == mobile && u.CLIENT_ID == ClientId && u.GID != gid);
        }

        //验证短信码
        private bool ValidMobileCode(string mobile, string code)
        {
            // Codes are cached under "MC_" plus the mobile, for example "MC_12345". The cached
            // value's string form must equal the submitted code exactly, case included.
            var key = "MC_" + mobile;
            if (MemoryCache.Default.Contains(key))
            {
                var mc = MemoryCache.Default[key].ToString();
                if (mc == code)
                {
                    return true;
                }
            }
            return false;
        }

        [AllowAnonymous]
        [HttpGet]
        public ActionResult Retrieve()
        {
            return View();
        }

        [AllowAnonymous]
        [HttpPost]
        public ActionResult Retrieve(string mobile, string mobileCode, string password)
        {
            // The mobile must belong to an account under this ClientId before the SMS code is
            // checked. The password is then replaced without asking for the old one.
            RespCommon resp = new RespCommon();

            //手机号不存在
            var user = bookingDB.Users.FirstOrDefault(u => u.MOBILE == mobile && u.CLIENT_ID == ClientId);
            if (user == null)
            {
                resp.Success = false;
                resp.Message = LangAll.MsgUserNotExist;
                return Json(resp);
            }

            if(!ValidMobileCode(mobile, mobileCode))
            {
                resp.Success = false;
                resp.Message = LangReg.MsgMobileCodeInvalid;
                return Json(resp);
            }

            user.PASSWORD = password;
            bookingDB.SaveChanges();
            resp.Success = true;
            resp.Message = LangAll.MsgOptSuccess;

            return Json(resp);
        }
        #endregion
    }
}
