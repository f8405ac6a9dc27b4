/*
 * States and kinds stored by name in the database, and their display texts from the resources.
 */
using Resources;

namespace BookingWeb.Models
{
    public enum UserStatus { Active, Disable }

    public enum UserIdentiState { NotIndent, Identifying, Indentified, Reject }

    public enum OrderStatus { Create, Submit, Confirm, Back }

    public enum OrderConfirmStatus { None, Create, Submit, Confirm, Reject }

    public enum OrderLogStatus { OrderSave, OrderSubmit, OrderConfirm, ConfirmSave, ConfirmSubmit, ConfirmConfirm }

    public enum OpLogModule { Order, Confirm }

    public enum OpLogType { Save, Submit, Cancel }

    public static class OrderStatusExt
    {
        public static string GetDesp(OrderStatus status)
        {
            return LangOrder.ResourceManager.GetString("OrderStatus" + status, LangOrder.Culture);
        }
    }

    public static class SIStatusExt
    {
        public static string GetDesp(OrderConfirmStatus status)
        {
            return LangOrder.ResourceManager.GetString("SIStatus" + status, LangOrder.Culture);
        }
    }

    public static class OpLogModuleExt
    {
        public static string GetDesp(OpLogModule module)
        {
            return LangLog.ResourceManager.GetString("OpLogModule" + module, LangLog.Culture);
        }
    }

    public static class OpLogTypeExt
    {
        public static string GetDesp(OpLogType type)
        {
            return LangLog.ResourceManager.GetString("OpLogType" + type, LangLog.Culture);
        }
    }
}
