/*
 * Builds the token-category decision tree from the bundled training data. Each sample string is
 * tokenized and paired, token by token, with its expected categories. Features that do not vary
 * across the training tokens are dropped, and a C4.5 tree is learned from the remaining feature
 * vectors. TrainFromResourceFile runs these steps in order and hands the pruned FeatureExtractor,
 * together with the learned tree, to the resulting TrainedAddressParser.
 */
using Accord.MachineLearning.DecisionTrees;
using Accord.MachineLearning.DecisionTrees.Learning;
using Accord.Math.Optimization.Losses;
using JalneTro.Server.RecipientAddresses.AddressParser.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Server.RecipientAddresses.AddressParser.ML
{
    public static class DecisionTreeTrainer
    {

        public static IEnumerable<(Token Token, TokenCategory Category)> PrepareTrainingData(TrainingData[] trainingData)
        {
            foreach (var data in trainingData)
            {
                var tokens = Tokenizer.Tokenize(data.In).SelectMany(t => t.Tokens).ToArray();
                // Labels are matched to tokens purely by order, so the tokenizer must split
                // data.In into exactly as many tokens as there are labels. Because this method is
                // an iterator, the exception surfaces only while the result is being enumerated.
                if (tokens.Length != data.Tokens.Length)
                {
                    throw new InvalidOperationException(
                        $"Invalid training data. Different number of tokens in input than output. \"{data.In}\" vs. [{string.Join(", ", data.Tokens)}]");
                }

                foreach (var tuple in tokens.Select(t => t).Zip(data.Tokens, (t, tCat) => (t, tCat)))
                {
                    yield return tuple;
                }
            }
        }

        public static (IEnumerable<(double[] Features, TokenCategory Label)> Features, FeatureExtractor Extractor)
            ExtractFeatures(ICollection<(Token Token, TokenCategory Category)> tokens)
        {
            var extractor = new FeatureExtractor();


            // A feature whose Score is identical for every training token cannot help the tree
            // separate categories, so it is removed. The extractor is returned in this pruned
            // form, which keeps the same feature set for the trained parser.
            extractor.Features.RemoveAll(f => tokens.Select(t => f.Score(t.Token)).Distinct().Count() == 1);

            // The feature vectors are produced lazily. Train enumerates them twice, once for
            // inputs and once for labels, so extraction runs twice per token.
            return (tokens.Select(t => (extractor.ExtractFeatures(t.Token), t.Category)),extractor);
        }

        public static TrainedAddressParser Train(IEnumerable<(double[] Features, TokenCategory Label)> data, FeatureExtractor featureExtractor)
        {
            // Create a new learning algorithm
            var teacher = new C45Learning
            {
                Join = 0,
                MaxHeight = 0,
                MaxVariables = 0
            };

            // Teach the decision tree using the Teacher object
            var inputs = data.Select(d => d.Features).ToArray();
            // Categories are passed to the learner as their integer enum values.
            var labels = data.Select(d => (int)d.Label).ToArray();
            var tree = teacher.Learn(inputs, labels);

            // Estimate the training error
            var training_loss = new ZeroOneLoss(labels).Loss(tree.Decide(inputs));

            return new TrainedAddressParser(tree, featureExtractor);
        }

        public static TrainedAddressParser TrainFromResourceFile()
        {
            var trainingData = TrainingData.LoadTrainingData();
            var trainingLabels = PrepareTrainingData(trainingData).ToArray();
            var (data, featureExtractor) = ExtractFeatures(trainingLabels);

            return Train(data, featureExtractor);
        }
    }
}
