/*
 * Declares a three-member enum valued 0, 1, 2 in order, so an unset value defaults to CreateNew.
 */
namespace RecordTypeExporter {
    public enum ExportMode { CreateNew, ModifyExist, ReplaceExist }

}
