// Stand-in for the ABDM network and outside services: the SNOMED CT terminology search (csnoserv).
// It answers from a small built-in list of SNOMED-like concepts, each under one semantic tag.
namespace AbdmStandIn;

public sealed partial class AbdmServer
{
    private static readonly (string Tag, string ConceptId, string Term)[] Concepts =
    {
        ("finding", "386661006", "Fever"), ("finding", "49727002", "Cough"), ("finding", "25064002", "Headache"),
        ("finding", "267036007", "Dyspnea"), ("finding", "21522001", "Abdominal pain"), ("finding", "422587007", "Nausea"),
        ("disorder", "38341003", "Hypertensive disorder"), ("disorder", "44054006", "Diabetes mellitus type 2"),
        ("disorder", "195967001", "Asthma"), ("disorder", "233604007", "Pneumonia"), ("disorder", "36971009", "Sinusitis"),
        ("disorder", "68566005", "Urinary tract infectious disease"),
        ("procedure", "26604007", "Complete blood count"), ("procedure", "168537006", "Plain chest X-ray"),
        ("procedure", "29303009", "Electrocardiographic procedure"), ("procedure", "80146002", "Appendectomy"),
        ("procedure", "73761001", "Colonoscopy"),
        ("clinical drug", "322236009", "Paracetamol 500 mg oral tablet"), ("clinical drug", "323510009", "Amoxicillin 500 mg oral capsule"),
        ("clinical drug", "325072002", "Metformin 500 mg oral tablet"), ("clinical drug", "317896006", "Ibuprofen 400 mg oral tablet"),
        ("clinical drug", "319775004", "Aspirin 75 mg oral tablet"),
    };

    // GET .../search?term=<text>&semantictag=finding|disorder|procedure|clinical drug|all&returnlimit=<n>
    // -> [{conceptId, term}] of the concepts whose term contains the text.
    private void MapTerminology(WebApplication app)
    {
        app.MapGet("/csnoserv/api/search/search", (string? term, string? semantictag, int? returnlimit) =>
            Json(Concepts
                .Where(c => semantictag is null or "all" || c.Tag == semantictag)
                .Where(c => c.Term.Contains(term ?? "", StringComparison.OrdinalIgnoreCase))
                .Take(returnlimit ?? 10)
                .Select(c => new { conceptId = c.ConceptId, term = c.Term })));
    }
}
