/*
 * A generic one-value wrapper; ChangePassword posts the new password inside it.
 */
namespace DARwinAdmin.DTO
{
    public class SingleValue<T>
    {
        public T Value { get; set; }        
    }
}
