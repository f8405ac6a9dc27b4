/*
 * STAND-IN for the Aliyun SMS SDK (Aliyun.Acs.Core, Aliyun.Acs.Dysmsapi), which is not served here,
 * and for the cloud SMS service behind it. Only the members AliMessageTools calls. A "sent" message
 * is appended as one tab-separated line (phone numbers, sign name, template code, template
 * parameters) to the outbox file named by the appSetting "smsOutbox" (relative to the site), and
 * the answer's Message is "OK".
 */
using System;
using System.Configuration;
using System.IO;

namespace Aliyun.Acs.Core.Exceptions
{
    public class ServerException : Exception
    {
        public ServerException(string message) : base(message) { }
    }

    public class ClientException : Exception
    {
        public ClientException(string message) : base(message) { }
    }
}

namespace Aliyun.Acs.Core.Profile
{
    public interface IClientProfile
    {
        string RegionId { get; }
    }

    public class DefaultProfile : IClientProfile
    {
        public string RegionId { get; private set; }

        public static DefaultProfile GetProfile(string regionId, string accessKeyId, string secret)
        {
            return new DefaultProfile { RegionId = regionId };
        }

        public static void AddEndpoint(string endpointName, string regionId, string product, string domain)
        {
        }
    }
}

namespace Aliyun.Acs.Dysmsapi.Model.V20170525
{
    public class SendSmsRequest
    {
        public string PhoneNumbers { get; set; }
        public string SignName { get; set; }
        public string TemplateCode { get; set; }
        public string TemplateParam { get; set; }
        public string OutId { get; set; }
    }

    public class SendSmsResponse
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}

namespace Aliyun.Acs.Core
{
    using Aliyun.Acs.Core.Exceptions;
    using Aliyun.Acs.Core.Profile;
    using Aliyun.Acs.Dysmsapi.Model.V20170525;

    public interface IAcsClient
    {
        SendSmsResponse GetAcsResponse(SendSmsRequest request);
    }

    public class DefaultAcsClient : IAcsClient
    {
        private static readonly object OutboxLock = new object();

        public DefaultAcsClient(IClientProfile profile)
        {
        }

        public SendSmsResponse GetAcsResponse(SendSmsRequest request)
        {
            if (string.IsNullOrEmpty(request.PhoneNumbers) || string.IsNullOrEmpty(request.TemplateCode))
            {
                throw new ClientException("MissingParameter");
            }
            var outbox = ConfigurationManager.AppSettings["smsOutbox"];
            if (string.IsNullOrEmpty(outbox))
            {
                throw new ServerException("No SMS outbox configured");
            }
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, outbox);
            lock (OutboxLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, string.Join("\t", request.PhoneNumbers, request.SignName, request.TemplateCode, request.TemplateParam) + Environment.NewLine);
            }
            return new SendSmsResponse { Code = "OK", Message = "OK" };
        }
    }
}
