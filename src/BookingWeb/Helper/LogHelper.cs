/*
 * Holds two independent helpers. EncryptHandler turns text into Base64 DES ciphertext and back,
 * taking its key from the caller's password and its IV from a fixed string in the code, so Decrypt
 * recovers text only when given the same password. LogHelper writes one OP_LOG row per call from
 * the session's user and company, and must run inside an HTTP request with session state.
 */
using BookingWeb.DB.Model;
using BookingWeb.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BookingWeb.Helper
{
    public class EncryptHandler
    {
       
        /// <summary>
        /// Encrypts cleartext as UTF-8 with DES and returns Base64. password must not be null,
        /// since its length is read before any check; a null cleartext returns an empty string.
        /// </summary>
        public static string Encrypt(string password, string cleartext)
        {
            //密钥
            string secretkey = "DC0F8827";
            string EncryptString = string.Empty;
            //处理超出8位密码
            char[] pwd = new char[8];

            // A longer password keeps only its first eight characters, and a shorter one leaves
            // the rest of pwd as '\0'. For example, "abc" gives the key bytes a, b, c followed by
            // five zero bytes. Non-ASCII characters encode as '?'.
            if (password.Length > 8)
            {
                password = password.Remove(8);
            }
            password.CopyTo(0, pwd, 0, password.Length);


            //处理超出8位的密钥
            char[] IV = new char[8];

            if (secretkey.Length > 8)
            {
                secretkey = secretkey.Remove(8);
            }
            secretkey.CopyTo(0, IV, 0, secretkey.Length);

            if (cleartext == null)
            {
                return string.Empty;
            }
            //加密处理
            System.Security.Cryptography.SymmetricAlgorithm des = new System.Security.Cryptography.DESCryptoServiceProvider();
            des.Key = System.Text.Encoding.ASCII.GetBytes(pwd);
            des.IV = System.Text.Encoding.ASCII.GetBytes(IV);
            System.IO.MemoryStream os = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cstream = new System.Security.Cryptography.CryptoStream(os, des.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(cstream);
            sw.Write(cleartext);
            // Disposing the writer flushes it and closes the CryptoStream, which writes the final
            // padded block, so os is read only after this. MemoryStream.ToArray still works once
            // the stream is closed.
            sw.Dispose();
            cstream.Dispose();
            byte[] buffer = os.ToArray();
            os.Dispose();
            des.Clear();

            EncryptString = Convert.ToBase64String(buffer);
            return EncryptString;
        }

        /// <summary>
        /// 已知密钥解密
        /// </summary>
        /// <param name="password">密钥</param>
        /// <param name="ciphertext">加密数据包</param>
        public static string Decrypt(string password, string ciphertext)
        {
            //密钥
            string secretkey = "DC0F8827";
            string DecryptString = string.Empty;
            // Decrypt uses the same key and IV preparation, then decodes Base64 and reads the DES
            // output back as text, and a null ciphertext returns an empty string. Any failure in
            // the try becomes a SystemException with a fixed message and no inner exception. Such
            // failures include a null password, invalid Base64, or a wrong key that breaks the
            // padding.
            try
            {
                //处理超出8位的密码
                char[] pwd = new char[8];
                if (password.Length > 8)
                {
                    password = password.Remove(8);
                }
                password.CopyTo(0, pwd, 0, password.Length);


                //处理超出8位的密钥
                char[] IV = new char[8];

                if (secretkey.Length > 8)
                {
                    secretkey = secretkey.Remove(8);
                }
                secretkey.CopyTo(0, IV, 0, secretkey.Length);


                if (ciphertext == null)
                {
                    return DecryptString;
                }

                //解密处理
                System.Security.Cryptography.SymmetricAlgorithm des = new System.Security.Cryptography.DESCryptoServiceProvider();
                des.Key = System.Text.Encoding.ASCII.GetBytes(pwd);
                des.IV = System.Text.Encoding.ASCII.GetBytes(IV);
                byte[] buffer = Convert.FromBase64String(ciphertext);
                System.IO.MemoryStream s = new System.IO.MemoryStream(buffer);
                System.Security.Cryptography.CryptoStream cstream = new System.Security.Cryptography.CryptoStream(s, des.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read);
                System.IO.StreamReader sr = new System.IO.StreamReader(cstream);
                DecryptString = sr.ReadToEnd();
                sr.Dispose();
                cstream.Dispose();
                s.Dispose();
                des.Clear();

            }
            catch (Exception)
            {
                throw new SystemException("密钥错误,数据包解密失败.");
            }
            return DecryptString;
        }
    }
    public static class LogHelper
    {
        /// <summary>
        /// Returns false and writes nothing when either session entry is missing; otherwise it
        /// saves one row and returns true. module and type are stored as their ToString() text.
        /// </summary>
        public static bool Log(OpLogModule module, OpLogType type, string billNO, string mblno, string json)
        {
            if (System.Web.HttpContext.Current.Session["UserInfo"] != null && System.Web.HttpContext.Current.Session["CompanyInfo"] != null)
            {
                CurrentUser user = System.Web.HttpContext.Current.Session["UserInfo"] as CurrentUser;
                CurrentCompany comp = System.Web.HttpContext.Current.Session["CompanyInfo"] as CurrentCompany;

                OP_LOG item = new OP_LOG()
                {
                    OpTime = DateTime.Now, //操作时间
                    OpUserId = user.GID,
                    OpUserName = user.NAME,
                    OpCompanyId = comp.GID,
                    OpCompanyName = comp.COMPANY_NAME,
                    Module = module.ToString(),
                    Type = type.ToString(),
                    BillNO = billNO, //订舱号
                    MBLNO = mblno, //提单号
                    JsonValue = json
                };

                //每次记录用自己的数据上下文，上下文不能被多个请求同时使用
                using (var infoDB = new DB.InfoDB())
                {
                    // SaveChanges assigns LogId, and any database error propagates to the caller
                    // instead of producing false.
                    infoDB.Logs.Add(item);
                    infoDB.SaveChanges();
                }
                return true;
            }
            else
                return false;
        }
    }
}
