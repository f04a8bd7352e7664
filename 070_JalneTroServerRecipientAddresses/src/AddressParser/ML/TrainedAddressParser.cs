/*
 * Classifies one token by building its feature vector and passing it through a trained decision
 * tree, then casts the integer result to TokenCategory. The tree must have been trained with this
 * extractor's feature order, because columns are matched by position.
 */
using Accord.MachineLearning;
using Accord.MachineLearning.DecisionTrees;

namespace JalneTro.Server.RecipientAddresses.AddressParser.ML
{
    public class TrainedAddressParser
    {
        private readonly DecisionTree _decisionTree;
        private readonly FeatureExtractor _featureExtractor;

        public TrainedAddressParser(DecisionTree decisionTree, FeatureExtractor featureExtractor)
        {
            _decisionTree = decisionTree;
            _featureExtractor = featureExtractor;
        }

        public TokenCategory PredictTokenCategoryFromFeatures(Token token)
        {
            double[] inputs = _featureExtractor.ExtractFeatures(token);
            // The tree's integer class is cast directly to the enum's ordinal.
            int output = _decisionTree.Decide(inputs);

            return (TokenCategory)output;
        }

        public override string ToString()
        {
            return _featureExtractor.RenderDecisionTree(_decisionTree);
        }

        public string TextView => ToString();
    }
}
