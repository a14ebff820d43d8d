namespace GBE_Data
{
    public class MethodResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
