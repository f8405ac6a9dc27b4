/*
 * Provides the shared endpoints used by the booking pages: a captcha image, a one-time SMS code,
 * and type-ahead lookups over reference tables. GetCaptcha keeps the captcha text in the session
 * under "ValidateCode". GetMobileCode uses MemoryCache.Default with two keys per mobile number:
 * "REM_" plus the number blocks repeat requests for two minutes, and "MC_" plus the number holds
 * the four-digit code for five minutes, where a later request can read it back. The Suggest
 * actions all follow one pattern: filter one infoDB set by the keyword, project two columns, and
 * return JSON with code 200.
 */
using BookingWeb.DB;
using BookingWeb.DB.Model;
using BookingWeb.Helper;
using BookingWeb.Models;
using log4net;
using Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;

namespace BookingWeb.Controllers
{
    public class CommonController : Controller
    {
        /// <summary>
        /// Created with the controller and shared by every Suggest action below.
        /// </summary>
        InfoDB infoDB = new InfoDB();

        public ActionResult GetCaptcha()
        {
            // Fixed layout: a 100x30 image with a four-character captcha, fonts of 20 to 22, one
            // line and one Bezier curve.
            DrawCaptchaHelper jpg = new DrawCaptchaHelper();
            jpg.Width = 100;
            jpg.Height = 30;

            jpg.CaptchaLength = 4;
            jpg.IsPixel = false;
            jpg.RandomStringCount = 2;
            jpg.RandomStringFontSize = 20;
            jpg.FontMinSize = 20;
            jpg.FontMaxSize = 22;
            jpg.LineCount = 1;
            jpg.BezierCount = 1;

            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            jpg.CreateImage(ms);
            // Drawing leaves the stream at its end, so it is rewound; otherwise File would send an
            // empty body.
            ms.Position = 0L;
            // The text drawn into this image replaces any earlier captcha value in the session.
            this.Session["ValidateCode"] = jpg.CaptchaStr;
            return File(ms, "image/jpeg");
        }

        //发送注册手机短信
        public ActionResult GetMobileCode(string mobile)
        {
            RespCommon result = new RespCommon();

            // Rate-limit key, one per mobile number string.
            string strRemKey = "REM_" + mobile;

            if (System.Runtime.Caching.MemoryCache.Default.Contains(strRemKey))
            {
                result.Success = false;
                result.Message = LangCommon.MsgGetCodeFrequent;
            }
            else
            {
                // The lock is added before the SMS is sent, so a failed send still blocks retries
                // for 120 seconds.
                System.Runtime.Caching.MemoryCache.Default.Add(new CacheItem(strRemKey, true), new CacheItemPolicy()
                {
                    AbsoluteExpiration = DateTime.Now.AddSeconds(120)
                });

                string strMobileCodeKey = "MC_" + mobile;
                // Four random bytes become a UInt32, and % 9000 maps it to 0..8999, so adding 1000
                // gives 1000..9999 and the code always has four digits. For example, 123456789 %
                // 9000 = 3789 gives the code "4789".
                byte[] randomBytes = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(randomBytes);
                }
                string strMobileCode = (1000 + BitConverter.ToUInt32(randomBytes, 0) % 9000).ToString();

                // MemoryCache.Add does not replace an existing key, so any older code is removed
                // first, and only the newest code is kept for five minutes.
                System.Runtime.Caching.MemoryCache.Default.Remove(strMobileCodeKey);
                System.Runtime.Caching.MemoryCache.Default.Add(new CacheItem(strMobileCodeKey, strMobileCode), new CacheItemPolicy()
                {
                    AbsoluteExpiration = DateTime.Now.AddMinutes(5)
                });


                //发送手机验证码
                if (AliMessageTools.SendSignCodeMsg(mobile, strMobileCode))
                {
                    result.Success = true;
                    result.Message = LangCommon.MsgMobileCodeSent;
                }
                else
                {
                    // On a failed send, the new code stays cached and the 120-second lock still
                    // applies.
                    result.Success = false;
                    result.Message = LangAll.MsgOptFail;
                }
            }

            // Without JsonRequestBehavior.AllowGet, MVC refuses to return this JSON to a GET
            // request, so only non-GET calls get a result.
            return Json(result);
        }

        //输入框提示yard名称
        public ActionResult SuggestYard(string keyword)
        {
            // CODENAME is compared with the lowercased keyword and SHORTNAME with the keyword as
            // typed. For "Sh", CODENAME is searched for "sh" and SHORTNAME for "Sh". A null or
            // empty keyword returns every yard.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Yards.Where(y => (y.CODENAME.IndexOf(keyword.ToLower()) > -1 || y.SHORTNAME.IndexOf(keyword) > -1)).Select(y => new { CODENAME = y.CODENAME, SHORTNAME = y.SHORTNAME }).ToList();
            else
                result.value = infoDB.Yards.Select(y => new { CODENAME = y.CODENAME, SHORTNAME = y.SHORTNAME }).ToList();

            // The code is 200 even when the list is empty.
            result.code = 200;

            // AllowGet lets input boxes fetch suggestions with plain GET requests.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示carrier名称
        public ActionResult SuggestCarrier(string keyword)
        {
            // Same matching as SuggestYard, over Carriers: CODENAME gets the lowercased keyword,
            // SHORTNAME the keyword as typed.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Carriers.Where(y => (y.CODENAME.IndexOf(keyword.ToLower()) > -1 || y.SHORTNAME.IndexOf(keyword) > -1)).Select(y => new { CODENAME = y.CODENAME, SHORTNAME = y.SHORTNAME }).ToList();
            else
                result.value = infoDB.Carriers.Select(y => new { CODENAME = y.CODENAME, SHORTNAME = y.SHORTNAME }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示装货港服务港口
        public ActionResult SuggestLoadport(string keyword)
        {
            // Both PORT and EDICODE are tested against the lowercased keyword. A match in either
            // column includes the row.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Loadports.Where(y => (y.PORT.IndexOf(keyword.ToLower()) > -1 || y.EDICODE.IndexOf(keyword.ToLower()) > -1)).Select(y => new { EDICODE = y.EDICODE, PORT = y.PORT }).ToList();
            else
                result.value = infoDB.Loadports.Select(y => new { EDICODE = y.EDICODE, PORT = y.PORT }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示卸货港服务港口
        public ActionResult SuggestDisport(string keyword)
        {
            // Same rules as SuggestLoadport, applied to Disports.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Disports.Where(y => (y.PORT.IndexOf(keyword.ToLower()) > -1 || y.EDICODE.IndexOf(keyword.ToLower()) > -1)).Select(y => new { EDICODE = y.EDICODE, PORT = y.PORT }).ToList();
            else
                result.value = infoDB.Disports.Select(y => new { EDICODE = y.EDICODE, PORT = y.PORT }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示签单类型
        public ActionResult SuggestIssuType(string keyword)
        {
            // Only BLTYPE is searched, with the lowercased keyword. GID is returned alongside it.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.IssuTypes.Where(y => (y.BLTYPE.IndexOf(keyword.ToLower()) > -1)).Select(y => new { GID = y.GID, BLTYPE = y.BLTYPE }).ToList();
            else
                result.value = infoDB.IssuTypes.Select(y => new { GID = y.GID, BLTYPE = y.BLTYPE }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示FRT
        public ActionResult SuggestFRT(string keyword)
        {
            // FRT is tested with the lowercased keyword and FRTCNAME with the keyword as typed.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Frts.Where(y => (y.FRT.IndexOf(keyword.ToLower()) > -1 || y.FRTCNAME.IndexOf(keyword) > -1)).Select(y => new { FRT = y.FRT, FRTCNAME = y.FRTCNAME }).ToList();
            else
                result.value = infoDB.Frts.Select(y => new { FRT = y.FRT, FRTCNAME = y.FRTCNAME }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示包装信息
        public ActionResult SuggestPackage(string keyword)
        {
            // Only PKGS is searched, with the lowercased keyword. An empty keyword lists every
            // package.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Packages.Where(y => (y.PKGS.IndexOf(keyword.ToLower()) > -1)).Select(y => new { GID = y.GID, PKGS = y.PKGS }).ToList();
            else
                result.value = infoDB.Packages.Select(y => new { GID = y.GID, PKGS = y.PKGS }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示服务
        public ActionResult SuggestService(string keyword)
        {
            // Only SERVICE is searched, with the lowercased keyword. Each row returns GID and
            // SERVICE.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Services.Where(y => (y.SERVICE.IndexOf(keyword.ToLower()) > -1)).Select(y => new { GID = y.GID, SERVICE = y.SERVICE }).ToList();
            else
                result.value = infoDB.Services.Select(y => new { GID = y.GID, SERVICE = y.SERVICE }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示船信息
        public ActionResult SuggestVESSEL(string keyword)
        {
            // Only VESSEL is searched, with the lowercased keyword. VSID is returned as the
            // identifier.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Vessels.Where(y => (y.VESSEL.IndexOf(keyword.ToLower()) > -1)).Select(y => new { VSID = y.VSID, VESSEL = y.VESSEL }).ToList();
            else
                result.value = infoDB.Vessels.Select(y => new { VSID = y.VSID, VESSEL = y.VESSEL }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //输入框提示CTN信息
        public ActionResult SuggestCTN(string keyword)
        {
            // Only CTN is searched, with the lowercased keyword. Each result pairs CTNID with CTN.
            RespSuggest result = new RespSuggest();
            if (!string.IsNullOrEmpty(keyword))
                result.value = infoDB.Ctns.Where(y => (y.CTN.IndexOf(keyword.ToLower()) > -1)).Select(y => new { CTNID = y.CTNID, CTN = y.CTN }).ToList();
            else
                result.value = infoDB.Ctns.Select(y => new { CTNID = y.CTNID, CTN = y.CTN }).ToList();

            result.code = 200;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
