namespace WebApplication1.Models
{
    /// <summary>
    /// A dose quantity (value and unit) of an immunization; FHIR R4's SimpleQuantity profile of
    /// Quantity, which the FHIR library no longer gives as a class of its own.
    /// </summary>
    public class SimpleQuantity : Hl7.Fhir.Model.Quantity
    {
    }
}
