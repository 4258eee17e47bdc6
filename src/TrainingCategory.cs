/// <summary>
/// Training category item that also reads an optional help flag.
/// </summary>
public class TrainingCategory : BaseItemWithIcon
{
    public bool help;
    public override void FromCSV(CSVImporter importer)
    {
        base.FromCSV(importer);
        help = importer.TryGetBool("help");
    }
}
