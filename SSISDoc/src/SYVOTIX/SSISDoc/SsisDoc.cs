namespace SYVOTIX.SSISDoc
{
    public class SsisDoc
    {
        private static void Main(string[] args)
        {
            // read input arguments and calculate result
            Params.Arguments arguments = new Params.Arguments(args);
            // global:: is needed because inside SYVOTIX.SSISDoc the name SsisDoc resolves to this
            // class.
            global::SsisDoc.CommandHandler.HandleCommand(arguments);
        }

    }

}
