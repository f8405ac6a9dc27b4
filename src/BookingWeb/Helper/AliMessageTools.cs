/*
 * Sends one SMS verification code through the cloud SMS API. It builds a client profile for a
 * fixed region from static credentials, then registers the SMS endpoint. It then sends a request
 * with a fixed sign name and template, passing the code as a JSON template parameter. Server and
 * client exceptions from the SDK are written to the console rather than thrown; the method answers
 * true only when the service accepted the message (its response code is "OK").
 */
using System;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Profile;
using Aliyun.Acs.Core;
using Aliyun.Acs.Dysmsapi.Model.V20170525;

namespace BookingWeb.Helper
{
    public class AliMessageTools
    {
        //产品名称:云通信短信API产品,开发者无需替换
        private static String product = "Dysmsapi";
        //产品域名,开发者无需替换
        private static String domain = "dysmsapi.aliyuncs.com";
        private static String accessId = "YOUR_ACCESS_KEY_ID";
        private static String accessSecret = "YOUR_ACCESS_KEY_SECRET";
        private static String regionIdForPop = "cn-hangzhou";

        /// <summary>
        /// The code is placed into the JSON template parameter without escaping, so it must contain
        /// no quote or backslash characters.
        /// </summary>
        public static bool SendSignCodeMsg(String phoneNum, String code)
        {

            IClientProfile profile = DefaultProfile.GetProfile(regionIdForPop, accessId, accessSecret);
            // Runs on every call before the client is built, so the request can resolve the
            // product domain for this region.
            DefaultProfile.AddEndpoint(regionIdForPop, regionIdForPop, product, domain);
            IAcsClient acsClient = new DefaultAcsClient(profile);
            SendSmsRequest request = new SendSmsRequest();
            try
            {
                //必填:待发送手机号。支持以逗号分隔的形式进行批量调用，批量上限为1000个手机号码,批量调用相对于单条调用及时性稍有延迟,验证码类型的短信推荐使用单条调用的方式
                request.PhoneNumbers= phoneNum;
                //必填:短信签名-可在短信控制台中找到
                request.SignName = "DALSATO";
                //必填:短信模板-可在短信控制台中找到
                request.TemplateCode = "SMS_142152966";
                //可选:模板中的变量替换JSON串
                request.TemplateParam = "{\"code\":\"" + code + "\"}";
                //可选:outId为提供给业务方扩展字段,最终在短信回执消息中将此值带回给调用者
                request.OutId= "001";
                //hint 此处可能会抛出异常，注意catch
                SendSmsResponse sendSmsResponse = acsClient.GetAcsResponse(request);
                // The response message is written out; any code but "OK" is a refusal.
                Console.WriteLine(sendSmsResponse.Message);
                return sendSmsResponse.Code == "OK";
            }
            catch (ServerException)
            {
                Console.WriteLine("ServerException");
            }
            catch (ClientException)
            {
                Console.WriteLine("ClientException");
            }
            return false;
        }

    }
}
